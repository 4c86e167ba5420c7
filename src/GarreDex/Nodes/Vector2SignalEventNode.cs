/*
 * Node that fires its flow output whenever the Vector2Signal named by a GUID changes, offering the
 * previous and current vectors as two Vector2 outputs. It calls the short base constructor and
 * builds its three outputs itself in a private MakeIO, which also subscribes OnValueChanged to the
 * signal. Each event stores the pair of vectors and then runs the flow. DestroyNode unsubscribes
 * the handler.
 */
using System;
using UnityEngine;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class Vector2SignalEventNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "f9716bd5-cf7a-464c-99c5-51eb2e1b4351";
        public static string NODE_CLASS_NAME => "Vector2 Signal Event";

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;
        public static bool IsSearchable => false;

        OutputBase m_FlowOutput;
        Vector2Output m_OldValueOutput;
        Vector2Output m_NewValueOutput;

        Guid m_VarGuid;
        /// <summary>
        /// Both start at zero, so reading the outputs before any change yields (0, 0).
        /// </summary>
        Vector2 m_OldValue = Vector2.zero;
        Vector2 m_NewValue = Vector2.zero;

        public Vector2SignalEventNode(NodeTree nodeTree, Guid varGuid) :
            base(
                  nodeTree,
                  Guid.NewGuid())
        {
            m_VarGuid = varGuid;

            // A new node gets fresh output identities and no connections.
            MakeIO(
                NodeInstanceGuid,
                varGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public Vector2SignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(
                  nodeTree,
                  nodeFileEntry.Identity)
        {
            string extraDataString = (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();
            m_VarGuid = Guid.Parse(extraDataString);

            // File outputs are read by position in the order MakeIO adds them: flow, old value,
            // new value. A saved entry must therefore hold at least three outputs.
            MakeIO(
                nodeFileEntry.Identity,
                m_VarGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid);

            GroupGuid = nodeFileEntry.GroupGuid;
        }

        private void MakeIO(
          Guid nodeInstanceGuid,
          Guid varGuid,
          Guid flowOutputId, Guid flowOutputRef,
          Guid oldValueOutputId, Guid oldValueOutputRef,
          Guid newValueOutputId, Guid newValueOutputRef)
        {
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);

            // The getter delegates return the cached fields. The outputs therefore reflect the
            // latest event rather than querying the signal.
            m_OldValueOutput = new Vector2Output(NodeTree, nodeInstanceGuid, oldValueOutputId, GetOldValue, false, "Vector 2");
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            Outputs.Add(m_OldValueOutput);

            m_NewValueOutput = new Vector2Output(NodeTree, nodeInstanceGuid, newValueOutputId, GetNewValue, false, "Vector 2");
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add(m_NewValueOutput);

            // Subscription happens only after all three outputs have been added. If the lookup
            // fails, the outputs stay added, no handler is attached and construction throws.
            Vector2Signal signal = SignalsManager.Instance.GetValueByGuid(varGuid) as Vector2Signal;
            if (signal != null)
            {
                signal.OnValueChanged += OnValueChanged;
            }
            else
            {
                m_IsValid = false;
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        public override bool Validate()
        {
            Vector2Signal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as Vector2Signal;
            m_IsValid = signal != null;

            return m_IsValid;
        }

        public override void DestroyNode()
        {
            // Unsubscribes from the signal found by the same GUID before the base teardown runs.
            var signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as Vector2Signal;
            if (signal != null)
            {
                signal.OnValueChanged -= OnValueChanged;
            }
            base.DestroyNode();
        }

        /// <summary>
        /// Public entry point that only runs the flow. OnValueChanged calls it after storing the
        /// values.
        /// </summary>
        public void RunAction()
        {
            Run();
        }

        Vector2 GetOldValue()
        {
            return m_OldValue;
        }

        Vector2 GetNewValue()
        {
            return m_NewValue;
        }

        void OnValueChanged(Vector2 oldValue, Vector2 newValue)
        {
            // For example, a change from (1, 2) to (3, 4) stores both vectors. The Old Value and
            // New Value outputs then return them while the flow started by RunAction runs.
            m_OldValue = oldValue;
            m_NewValue = newValue;

            RunAction();
        }
    }
}
