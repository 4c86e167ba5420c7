/*
 * Sets the text of a scene object when its flow input fires. Instead of passing port type lists to
 * the base constructor, it builds its own ports in a private MakeIO. New nodes get fresh port
 * GUIDs with no connections, and loaded nodes get their saved identities and connection GUIDs
 * back. SetText finds the GameObject through ObjectManager, takes its TextObjectData component,
 * writes the string input into it and only then calls Run.
 */
namespace GarreDex.Nodes
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    using GarreDex.Nodes;
    using GarreDex.Nodes.FileIO;
    using GarreDex.Nodes.IO;

    using static GarreDex.Nodes.NodeFactory;

    public class TextDisplayNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "e7d40495-2d59-4b71-9f73-3b71480c3953";
        public static string NODE_CLASS_NAME => "Display Text";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        public static List<VarType> InputTypes => m_InputTypes;
        public static List<VarType> OutputTypes => m_OutputTypes;

        private static List<VarType> m_InputTypes = new List<VarType>() { VarType.Flow, VarType.GameObject, VarType.String };
        private static List<VarType> m_OutputTypes = new List<VarType>() { VarType.Flow };

        private InputBase m_FlowIn;
        private InputBase m_GameObjectIn;
        private InputBase m_TextInputIn;

        public TextDisplayNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = VarMode.getter;
            // Each port gets a new GUID and INVALID_GUID as its connection, so a freshly created
            // node starts unconnected.
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public TextDisplayNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // Saved entries are read by fixed index, three inputs and one output, in the order
            // MakeIO adds them, so that order must stay aligned with saved files.
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid);
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        private void MakeIO(Guid ownerId, Guid flowInId, Guid flowInRef, Guid goInputId, Guid goInputRef, Guid textInputId, Guid textInputRef, Guid flowOutId, Guid flowOutRef)
        {
            m_FlowIn = new InputBase(NodeTree, ownerId, flowInId, "set text", VarType.Flow, SYMBOL_FLOW);
            // Holds the GUID of the connected output, or INVALID_GUID for a new node.
            m_FlowIn.OutputReference = flowInRef;
            m_FlowIn.RunAction = SetText;
            Inputs.Add(m_FlowIn);

            m_GameObjectIn = new InputBase(NodeTree, ownerId, goInputId, "text object", VarType.GameObject, SYMBOL_CIRCLE_FILLED);
            m_GameObjectIn.OutputReference = goInputRef;
            Inputs.Add(m_GameObjectIn);

            m_TextInputIn = new InputBase(NodeTree, ownerId, textInputId, "text", VarType.String, SYMBOL_CIRCLE_FILLED);
            m_TextInputIn.OutputReference = textInputRef;
            // Besides String sources, Float and Int outputs may connect to this input.
            m_TextInputIn.CompatibleTypes = new List<VarType> { VarType.Float, VarType.Int };
            Inputs.Add(m_TextInputIn);

            var flowOut = new OutputBase(NodeTree, ownerId, flowOutId, string.Empty, VarType.Flow, SYMBOL_FLOW);
            flowOut.InputReference = flowOutRef;
            Outputs.Add(flowOut);
        }

        private void SetText()
        {
            var textData = GetTextData();

            // A missing object or a missing TextObjectData ends the flow here without calling Run;
            // a null string does the same below.
            if (textData == null)
            {
                return;
            }

            var textString = m_TextInputIn.GetString();

            if (textString == null)
            {
                return;
            }

            textData.SetText(textString);

            // Run follows the text update, so downstream flow runs after the text has been
            // written.
            Run();
        }

        private Core.Components.TextObjectData GetTextData()
        {
            var parentGameObjectId = m_GameObjectIn.GetGameObjectId();
            // The null-conditional returns null when ObjectManager has no data for the id, and
            // GetComponent yields null when the object lacks TextObjectData. Both cases reach
            // SetText as null.
            var gameObject = Core.Components.ObjectManager.Instance.GetObjectIdentifierData(parentGameObjectId)?.gameObject;

            if (gameObject != null)
            {
                var textObject = gameObject.GetComponent<Core.Components.TextObjectData>();
                return textObject;
            }

            return null;
        }
    }
}
