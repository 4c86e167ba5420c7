/*
 * Turns changes of a BoolSignal from SignalsManager into flow. On construction the node subscribes
 * to the signal found by its variable guid, and each OnValueChanged call stores the old and new
 * values before running the flow output. Downstream nodes read the two values through
 * delegate-backed BoolOutputs, so they see the pair from the latest change. DestroyNode removes
 * the subscription before base teardown. Construction throws when no BoolSignal matches the guid,
 * and Validate repeats that lookup later to refresh m_IsValid.
 */
using System;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class BoolSignalEventNode : NodeBase
    {
        public static string NODE_GUID { get => "c6eae7fa-1bd8-44c1-a64d-7acf9c484950"; }
        public static string NODE_CLASS_NAME { get => "Bool Signal Event"; }

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        public static bool IsSearchable { get => false; }

        private OutputBase m_FlowOutput;
        private BoolOutput m_OldValueOutput;
        private BoolOutput m_NewValueOutput;

        private Guid m_VarGuid;

        public BoolSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, System.Guid.NewGuid()) 
        {
            // Set before MakeIO because the exception MakeIO may throw reports m_VarGuid.
            m_VarGuid = varGuid;
            MakeIO(NodeInstanceGuid, varGuid,
                   System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                   System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                   System.Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public BoolSignalEventNode (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {

            // Without an extra-data string id, the invalid guid text is used, which parses to
            // NodeTree.INVALID_GUID; the signal lookup in MakeIO then decides whether construction
            // succeeds.
            string varGuidStr = (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : NodeTree.INVALID_GUID_STRING;
            m_VarGuid = Guid.Parse(varGuidStr);

            // Outputs[0], [1] and [2] of the saved entry must be the flow, old value and new value
            // ports, the order in which MakeIO adds them.
            MakeIO(nodeFileEntry.Identity, m_VarGuid,
                   nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                   nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
                   nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid);
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        private bool m_OldValue;
        private bool m_NewValue;

        private void MakeIO(Guid nodeInstanceGuid, Guid varGuid,
            Guid flowOutputId, Guid flowOutputRef,
            Guid oldValueOutputId, Guid oldValueOutputRef,
            Guid newValueOutputId, Guid newValueOutputRef)
        {
            // Create output nodes.
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);

            m_OldValueOutput = new BoolOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, GetOldValue, false);
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            Outputs.Add(m_OldValueOutput);

            m_NewValueOutput = new BoolOutput(NodeTree, nodeInstanceGuid, newValueOutputId, GetNewValue, false);
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add(m_NewValueOutput);
            
            // The 'as' cast yields null both for a missing guid and for a signal of another type,
            // so either case ends in the exception below.
            var varSource = GarreDex.Signals.SignalsManager.Instance.GetValueByGuid(varGuid) as GarreDex.Signals.BoolSignal;
            if (varSource != null)
            {
                varSource.OnValueChanged += OnValueChanged;
            }
            else
            {
                m_IsValid = false;
                throw new System.Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        public override bool Validate()
        {
            var varSource = GarreDex.Signals.SignalsManager.Instance.GetValueByGuid(m_VarGuid) as GarreDex.Signals.BoolSignal;
            m_IsValid = varSource != null;
            return m_IsValid;
        }

        public override void DestroyNode()
        {
            var signal = GarreDex.Signals.SignalsManager.Instance.GetValueByGuid(m_VarGuid) as GarreDex.Signals.BoolSignal;
            if (signal != null)
            {
                // Unsubscribing stops the signal's delegate from calling into this node after it
                // is destroyed.
                signal.OnValueChanged -= OnValueChanged;
            }
            base.DestroyNode();
        }

        private void OnValueChanged(bool oldValue, bool newValue)
        {
            // Both fields are written before RunAction, so nodes pulled during the run read this
            // change's values.
            m_OldValue = oldValue;
            m_NewValue = newValue;
            RunAction();
        }
        public void RunAction() 
        {
            Run();
        }

        private bool GetOldValue()
        {
            return m_OldValue;
        }

        private bool GetNewValue()
        {
            return m_NewValue;
        }
    }
}
