/*
 * Reads and writes one named entry of NodeTree.ReferenceProvider.HopperParameters, a string map
 * reached through the node tree. When the flow input fires, a connected Value input is stored
 * under the node's key and the flow continues. The Value output reads the same key whenever it is
 * pulled and falls back to a default text when the key is absent. The key and the default come
 * from saved JSON extra data.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    //---------------------------------------------------------------------
    // subclass of NodeBase
    public class ParamsNode : NodeBase
    {
        public static string NODE_GUID
        {
            get { return "f1d853ad-4fec-47e2-956e-bc0980c6dc60"; }
        }

        public static string NODE_CLASS_NAME
        {
            get { return "System Parameter"; }
        }

        public override Guid NodeClassGuid
        {
            get { return Guid.Parse(NODE_GUID); }
        }

        public override string NodeClassName
        {
            get { return NODE_CLASS_NAME; }
        }

        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow
            , NodeFactory.VarType.String
        };

        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow
            , NodeFactory.VarType.String
        };

        /// <summary>
        /// JSON shape of the saved extra data, parsed with JsonUtility in the loading constructor.
        /// For example, {"Key":"volume","DefaultValue":"0.5"} gives key volume and default 0.5.
        /// </summary>
        private class Parameter
        {
            public string Key;
            public string DefaultValue;
        }

        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        /// <summary>
        /// The key into HopperParameters and the fallback value. Both start empty for a freshly
        /// built node.
        /// </summary>
        string m_KeyString = "";
        string m_DefaultString = "";

        OutputBase m_FlowOutput;

        StringOutput m_StringOutput;
        InputBase m_StringInput;

        TextField m_KeyTextField;
        TextField m_DefaultTextField;

        //-------------------------------------------------------------
        // Constructors
        public ParamsNode(NodeTree nodeTree, Guid varGuid)
            : base(nodeTree, Guid.NewGuid())
        {
            // The node gets a new random identity, and each port gets a new id with
            // NodeTree.INVALID_GUID as its link.
            MakeIO(NodeInstanceGuid
                , Guid.NewGuid(), NodeTree.INVALID_GUID
                , Guid.NewGuid(), NodeTree.INVALID_GUID
                , Guid.NewGuid(), NodeTree.INVALID_GUID
                , Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public ParamsNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // The raw extra data goes into m_KeyString first. Without extra data the empty-GUID
            // text is used, which is not JSON.
            m_KeyString = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();

            try
            {
                // On success the key and the default are taken from the JSON. If parsing throws,
                // m_KeyString keeps the raw stored text as the key and the default becomes empty.
                Parameter parameter = UnityEngine.JsonUtility.FromJson<Parameter>(m_KeyString);
                m_KeyString = parameter.Key;
                m_DefaultString = parameter.DefaultValue;
            }
            catch
            {
                m_DefaultString = "";
            }

            // Saved ports are read by index in the order MakeIO adds them: input 0 is flow and
            // input 1 is Value; output 0 is flow and output 1 is Value.
            MakeIO(nodeFileEntry.Identity
                , nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid
                , nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid
                , nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid
                , nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);

            GroupGuid = nodeFileEntry.GroupGuid;
        }

        //-------------------------------------------------------------
        private void MakeIO(Guid nodeInstanceGuid
            , Guid flowInputId, Guid flowInputRef
            , Guid stringInputId, Guid stringInputRef
            , Guid flowOutputId, Guid flowOutputRef
            , Guid stringOutputId, Guid stringOutputRef)
        {
            var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, ""
                , NodeFactory.VarType.Flow, SYMBOL_FLOW);

            flowInput.OutputReference = flowInputRef;
            // The flow entry point: RunAction writes the parameter, then continues the flow.
            flowInput.RunAction = RunAction;

            Inputs.Add(flowInput);

            // Read only when connected, so an unconnected Value input leaves the stored parameter
            // as it was.
            m_StringInput = new InputBase(NodeTree, nodeInstanceGuid, stringInputId, "Value"
                , NodeFactory.VarType.String, SYMBOL_CIRCLE_FILLED);

            m_StringInput.OutputReference = stringInputRef;
            Inputs.Add(m_StringInput);

            //------------------------

            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, ""
                , NodeFactory.VarType.Flow, SYMBOL_FLOW);

            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);

            //Outputs
            m_StringOutput = new StringOutput(NodeTree, nodeInstanceGuid, stringOutputId, GetValue, false, "Text");

            // The string output was built with GetValue as its getter, so every read checks
            // HopperParameters at that moment.
            m_StringOutput.InputReference = stringOutputRef;
            m_StringOutput.DisplayName = "Value";
            Outputs.Add(m_StringOutput);
        }

        //-------------------------------------------------------------
        void RunAction()
        {
            if (m_StringInput.HasValidConnection())
            {
                string value = m_StringInput.GetString();
                // Overwrites any earlier value under the key. For example, key volume with input
                // 0.8 makes later GetValue calls return 0.8 instead of the default.
                NodeTree.ReferenceProvider.HopperParameters[m_KeyString] = value;
            }

            Run();
        }

        //-------------------------------------------------------------
        private string GetValue()
        {
            // An absent key returns m_DefaultString. For example, with key volume, default 0.5 and
            // nothing written yet, the output reads 0.5.
            if (NodeTree.ReferenceProvider.HopperParameters.TryGetValue(m_KeyString, out string value))
            {
                return value;
            }

            return m_DefaultString;
        }
    }
}
