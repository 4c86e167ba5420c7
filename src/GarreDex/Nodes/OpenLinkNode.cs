/*
 * Opens a link or file through the operating system shell when its flow input fires, then passes
 * the flow on. The target comes from JSON extra data, which SetExtraData deserializes into
 * OpenLinkNodeData. With an empty target the node logs a warning and the flow stops there.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using UnityEngine;

namespace GarreDex.Nodes
{
    public class OpenLinkNode : NodeBase
    {
        public static string NODE_GUID
        {
            get { return "33ad1a48-991c-4e91-ad04-85e00e54ecc5"; }
        }

        public static string NODE_CLASS_NAME
        {
            get { return "Open Link"; }
        }

        public override Guid NodeClassGuid
        {
            get { return Guid.Parse(NODE_GUID);  }
        }

        public override string NodeClassName
        {
            get { return NODE_CLASS_NAME; }
        }

        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow
        };

        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow
        };

        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        /// <summary>
        /// Shape of the JSON extra data. A field missing from the JSON keeps the default set here,
        /// so a missing Link stays empty and OpenLink refuses to run.
        /// </summary>
        private class OpenLinkNodeData
        {
            public bool HideWindow;
            public string Link = string.Empty;
        }

        /// <summary>
        /// Starts with an empty link, so a freshly created node only warns until extra data is set.
        /// </summary>
        private OpenLinkNodeData m_OpenLinkNodeData = new OpenLinkNodeData();

        public OpenLinkNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        /// <summary>
        /// Calls SetExtraData only when the entry has saved extra data; otherwise the empty default
        /// object stays.
        /// </summary>
        public OpenLinkNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            if (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID)
            {
                SetExtraData(nodeFile.StringList[nodeFileEntry.ExtraDataStringId]);
            }
        }

        InputBase m_FlowInput;
        OutputBase m_FlowOutput;

        /// <summary>
        /// Expects Inputs and Outputs to already hold the ports described by m_InputTypes and
        /// m_OutputTypes; index 0 is the single flow port of each.
        /// </summary>
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "";
            m_FlowInput.RunAction = () => { OpenLink(); };

            m_FlowOutput = Outputs[0];
            m_FlowOutput.DisplayName = "";
        }

        private void OpenLink()
        {
            // Returning before Run means nodes after the flow output do not execute when no link
            // is set.
            if (string.IsNullOrEmpty(m_OpenLinkNodeData.Link))
            {
                Debug.LogWarning("OpenLinkNode: No link specified.");
                return;
            }

            try
            {
                // UseShellExecute hands the text to the shell, which picks the default handler for
                // it, so a web address opens in the browser and a file path in its associated
                // program.
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = m_OpenLinkNodeData.Link,
                    UseShellExecute = true
                };

                var process = new System.Diagnostics.Process
                {
                    StartInfo = startInfo,
                    EnableRaisingEvents = true
                };

                process.Start();
            }
            catch (Exception ex)
            {
                // A failure to start is only logged. Execution then falls through to Run, so the
                // flow continues even when nothing opened.
                Debug.LogError("OpenLinkNode: Failed to open link. Error: " + ex.Message);
            }

            Run();
        }

        public override void SetExtraData(string extraData)
        {
            // Replaces the whole data object. Invalid JSON makes JsonConvert throw before the
            // assignment, so the previous data stays in place.
            m_OpenLinkNodeData = JsonConvert.DeserializeObject<OpenLinkNodeData>(extraData);
        }
    }
}
