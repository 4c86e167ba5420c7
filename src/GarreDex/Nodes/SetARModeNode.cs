/*
 * Lets a flow graph switch AR mode on or off. When the single flow input fires, the node passes
 * its stored IsOn flag to the tree's HopperReference and then calls Run. The flag lives in a
 * JSON-backed ExtraData object. It is loaded from the node file's string list, or defaults to on
 * for new nodes.
 */
namespace GarreDex.Nodes
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using UnityEngine;

    using GarreDex.Nodes.IO;

    using static GarreDex.Nodes.NodeFactory;

    public class SetARModeNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "e2b1a1c2-4f3a-4b7a-9e2a-1b2c3d4e5f6a";
        public static string NODE_CLASS_NAME => "Set AR Mode";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        /// <summary>
        /// Shared by all instances and handed to the base constructor. MakeIO reads the ports back
        /// by index, so index 0 is the only flow port on each side.
        /// </summary>
        private static List<VarType> m_InputTypes = new List<VarType>() { VarType.Flow };
        private static List<VarType> m_OutputTypes = new List<VarType>() { VarType.Flow };

        private InputBase m_FlowIn;
        private OutputBase m_FlowOut;

        private ExtraData m_ExtraData;

        public SetARModeNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes)
        {
            m_ExtraData = new ExtraData();
        }

        public SetARModeNode(NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes)
        {
            var extraDataString = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];

            // When the stored string equals the text form of Guid.Empty, nothing is parsed and a
            // fresh ExtraData keeps IsOn at true.
            if (extraDataString != Guid.Empty.ToString())
            {
                SetExtraData(extraDataString);
            }
            else
            {
                m_ExtraData = new ExtraData();
            }
        }

        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
        {
            m_FlowIn = Inputs[0];
            m_FlowIn.RunAction = () =>
            {
                SetARMode();
            };

            m_FlowOut = Outputs[0];
        }

        private void SetARMode()
        {
            NodeTree.ReferenceProvider.HopperReference.SetARMode(m_ExtraData.IsOn);
            // Run is called only after the mode change returns, so whatever it triggers follows
            // the switch.
            Run();
        }

        public override void SetExtraData(string extraData)
        {
            // Replaces the whole ExtraData. A JSON object without IsOn leaves the field
            // initializer's true in place.
            m_ExtraData = JsonConvert.DeserializeObject<ExtraData>(extraData);
        }

        private class ExtraData
        {
            public bool IsOn = true;
        }
    }
}
