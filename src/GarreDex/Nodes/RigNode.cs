/*
 * Moves the avatar rig when flow reaches it and exposes the rig's current position and forward
 * direction. A flow input triggers RunAction, which starts from the rig's current pose, replaces
 * the position and/or forward with values from any connected Vector3 inputs, applies them through
 * SetAvatarPosition and then continues the flow. The position and forward outputs read the rig on
 * demand and give Vector3.zero when the reference provider has no rig. Both constructors pass
 * ports to Initialize in a fixed order, inputs first and then outputs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class RigNode : NodeBase
    {
        public static string NODE_GUID { get => "b1462c1a-67aa-44e7-a972-d69725d44750"; }
        public static string NODE_CLASS_NAME { get => "Rig"; }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        /// <summary>
        /// The order is flow, position, forward: the same order in which Initialize adds inputs and
        /// the saved entry's Inputs[0..2] store them. OutputTypes follows the same pattern for
        /// outputs.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow,
            NodeFactory.VarType.Vector3,
            NodeFactory.VarType.Vector3
        };
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow,
            NodeFactory.VarType.Vector3,
            NodeFactory.VarType.Vector3
        };
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        private OutputBase m_FlowOutput = null;
        private Vector3Output m_PositionOutput = null;
        private Vector3Output m_ForwardDirectionOutput = null;

        private InputBase m_FlowInput = null;
        private InputBase m_PositionInput = null;
        private InputBase m_ForwardDirectionInput = null;

        public RigNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = NodeBase.VarMode.setter | NodeBase.VarMode.getter;
            Initialize(
                nodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public RigNode(NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry) : 
            base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = NodeBase.VarMode.setter | NodeBase.VarMode.getter;
            // Inputs[0..2] are flow, position and forward, and Outputs[0..2] follow the same
            // order; a saved entry with the ports in another order would wire them to the wrong
            // roles.
            Initialize(
               nodeFileEntry.Identity,
               nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
               nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
               nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid,
               nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
               nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
               nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid);
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        private void Initialize(System.Guid nodeInstanceGuid,
            System.Guid flowInputId, System.Guid flowInputRef,
            System.Guid positionInputId, System.Guid positionInputRef,
            System.Guid forwardDirectionInputId, System.Guid forwardDirectionInputRef,
            System.Guid flowOutputId, System.Guid flowOutputRef,
            System.Guid positionOutputId, System.Guid positionOutputRef,
            System.Guid forwardDirectionOutputId, System.Guid forwardDirectionOutputRef)
        {
            // Create Input Nodes.
            m_FlowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            // Hooking RunAction to the flow input is what makes an incoming flow signal move the
            // rig.
            m_FlowInput.RunAction = RunAction;
            m_FlowInput.OutputReference = flowInputRef;
            Inputs.Add(m_FlowInput);      

            m_PositionInput = new InputBase(NodeTree, nodeInstanceGuid, positionInputId, "", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_PositionInput.OutputReference = positionInputRef;
            Inputs.Add(m_PositionInput);

            m_ForwardDirectionInput = new InputBase(NodeTree, nodeInstanceGuid, forwardDirectionInputId, "", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_ForwardDirectionInput.OutputReference = forwardDirectionInputRef;
            Inputs.Add(m_ForwardDirectionInput);

            // Create output nodes.
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            // The flow input and output keep empty display names; only the two data outputs are
            // named below.
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);

            m_PositionOutput = new Vector3Output(NodeTree, nodeInstanceGuid, positionOutputId, GetPosition, false);
            m_PositionOutput.InputReference = positionOutputRef;
            Outputs.Add(m_PositionOutput);

            m_ForwardDirectionOutput = new Vector3Output(NodeTree, nodeInstanceGuid, forwardDirectionOutputId, GetForward, false);
            m_ForwardDirectionOutput.InputReference = forwardDirectionOutputRef;
            Outputs.Add(m_ForwardDirectionOutput);

            // Debug names.
            m_PositionOutput.DisplayName = "position";
            m_ForwardDirectionOutput.DisplayName = "forward direction";
        }

        private Vector3 GetPosition()
        {
            // Checked on every read, so callers get Vector3.zero rather than an exception when no
            // rig is set.
            if (NodeTree.ReferenceProvider.HopperReference.Rig != null)
                return NodeTree.ReferenceProvider.HopperReference.Rig.GetPosition();
            return Vector3.zero;
        }

        private Vector3 GetForward()
        {
            if (NodeTree.ReferenceProvider.HopperReference.Rig != null)
                return NodeTree.ReferenceProvider.HopperReference.Rig.GetForward();
            return Vector3.zero;
        }

        private void RunAction()
        {
            // With no rig, the whole action is skipped, including Run, so flow stops at this node.
            if (this.NodeTree.ReferenceProvider.HopperReference.Rig != null)
            {
                // The current pose is the fallback for any input left unconnected, so a single
                // connected input changes only that part of the pose.
                Vector3 position = GetPosition();
                Vector3 forward = GetForward();

                // FindOutput searches the output map that NodeTree.CompileIO fills, so the
                // connection is resolved by id at run time. For example, with only position
                // connected to an output holding (1, 0, 2), the rig is set to (1, 0, 2) while
                // keeping its current forward.
                if (m_PositionInput.HasValidConnection())
                    position = (NodeTree.FindOutput(m_PositionInput.OutputReference) as Vector3Output).Vector3Value;

                if (m_ForwardDirectionInput.HasValidConnection())
                    forward = (NodeTree.FindOutput(m_ForwardDirectionInput.OutputReference) as Vector3Output).Vector3Value;

                NodeTree.ReferenceProvider.HopperReference.Rig.SetAvatarPosition(position, forward);
                // Following nodes run only after SetAvatarPosition has been applied.
                Run();
            }
        }
    }
}
