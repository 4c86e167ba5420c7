/*
 * Turns changes of an int signal into a graph event with Old Value and New Value outputs. Unlike
 * the bool event node it builds its ports by hand in MakeIO, which also subscribes to the signal
 * and throws when the guid resolves to no IntSignal. Each change stores both values and runs the
 * node; the value outputs read the stored copies through getter delegates, and DestroyNode removes
 * the subscription.
 */
using System;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class IntSignalEventNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "107d35e7-2884-476c-9ecf-583e5e4645e2"; } }
        public static string NODE_CLASS_NAME { get { return "Int Signal Event"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName {get{ return NODE_CLASS_NAME; } }
        static public bool IsSearchable { get { return false; } }

        OutputBase m_FlowOutput;
        IntOutput m_OldValueOutput;
        IntOutput m_NewValueOutput;
        private Guid m_VarGuid;
        private int m_OldValue;
        private int m_NewValue;

        /// <summary>
        /// A new node gets fresh ids for all three outputs and no connections.
        /// </summary>
        public IntSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
        {
            m_VarGuid = varGuid;
            MakeIO(NodeInstanceGuid,
                   varGuid,
                   Guid.NewGuid(),
                   NodeTree.INVALID_GUID,
                   Guid.NewGuid(),
                   NodeTree.INVALID_GUID,
                   Guid.NewGuid(),
                   NodeTree.INVALID_GUID);
        }

        public IntSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // The signal guid is the stored extra-data string parsed directly; the entry must hold
            // at least three outputs, read in flow, old, new order.
            String varGuidStr = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = Guid.Parse(varGuidStr);
            MakeIO(nodeFileEntry.Identity,
                   m_VarGuid, 
                   nodeFileEntry.Outputs[0].Identity,
                   nodeFileEntry.Outputs[0].ConnectionGuid,
                   nodeFileEntry.Outputs[1].Identity,
                   nodeFileEntry.Outputs[1].ConnectionGuid,
                   nodeFileEntry.Outputs[2].Identity,
                   nodeFileEntry.Outputs[2].ConnectionGuid);
            GroupGuid = nodeFileEntry.GroupGuid;
        }
 
        /// <summary>
        /// Port creation order fixes output indices 0, 1 and 2, matching how the file constructor
        /// reads the saved entries. The subscription comes last, so a missing signal throws after
        /// the outputs have already been added.
        /// </summary>
        private void MakeIO(Guid nodeInstanceGuid, Guid varGuid, Guid flowOutputId, Guid flowOutputRef, Guid oldValueOutputId, Guid oldValueOutputRef, Guid newValueOutputId, Guid newValueOutputRef)
        {
            //Execution Output
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);
       
            //Old Value Output
            m_OldValueOutput = new IntOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, GetOldValue, false, "Number");
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            Outputs.Add(m_OldValueOutput);
  
            //New Value Output
            m_NewValueOutput = new IntOutput(NodeTree, nodeInstanceGuid, newValueOutputId, GetNewValue, false, "Number");
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add(m_NewValueOutput);

            IntSignal signal = SignalsManager.Instance.GetValueByGuid(varGuid) as IntSignal;
            if(signal != null)
            {
                signal.OnValueChanged += OnValueChanged;
            }
            else
            {
                m_IsValid = false;
                // The message uses m_VarGuid, which both constructors set before calling MakeIO,
                // so it names the guid that was looked up.
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        public override bool Validate()
        {
            IntSignal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as IntSignal;
            m_IsValid = signal != null; 
            return m_IsValid;
        }

        /// <summary>
        /// Unsubscribes by re-resolving m_VarGuid; if the signal is gone from the manager nothing
        /// is removed.
        /// </summary>
        public override void DestroyNode()
        {
            var signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as IntSignal;
            if (signal != null)
            {
                signal.OnValueChanged -= OnValueChanged;
            }
            base.DestroyNode();
        }

        /// <summary>
        /// Public entry to run the flow; OnValueChanged goes through it.
        /// </summary>
        public void RunAction()
        {
            Run();
        }

        private int GetOldValue()
        {
            return m_OldValue;
        }

        private int GetNewValue()
        {
            return m_NewValue;
        }

        /// <summary>
        /// Example: a change from 3 to 5 stores 3 and 5, then runs the flow so downstream nodes
        /// pull those values.
        /// </summary>
        private void OnValueChanged(int oldValue, int newValue)
        {
            m_OldValue = oldValue;
            m_NewValue = newValue;
            RunAction();
        }
    }
}
