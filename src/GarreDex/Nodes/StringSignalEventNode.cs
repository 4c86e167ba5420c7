/*
 * Turns changes of a string signal into a graph event, mirroring the int event node with string
 * ports typed "Text". MakeIO builds the flow, old and new outputs in that order and then
 * subscribes to the signal, throwing when the guid resolves to no StringSignal. Each change stores
 * both strings and runs the node, the value outputs read the stored copies, and DestroyNode
 * removes the subscription.
 */
using System;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class StringSignalEventNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "8fb93140-9498-4a15-93c1-67bee769d811"; } }
        public static string NODE_CLASS_NAME { get { return "String Signal Event"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName {get{ return NODE_CLASS_NAME; } }
        static public bool IsSearchable { get { return false; } }

        OutputBase m_FlowOutput;
        StringOutput m_OldValueOutput;
        StringOutput m_NewValueOutput;
        private Guid m_VarGuid;
		/// <summary>
		/// Both start empty so the value outputs yield "" rather than null before the first change.
		/// </summary>
		private String m_OldValue = "";
        private String m_NewValue = "";

        /// <summary>
        /// A new node gets fresh output ids and no connections.
        /// </summary>
        public StringSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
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

        /// <summary>
        /// Loading parses the extra-data string as the signal guid and needs three saved outputs,
        /// read as flow, old, new.
        /// </summary>
        public StringSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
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
        /// Outputs are appended in index order 0, 1, 2, which the file constructor assumes when it
        /// reads saved ids. Subscribing comes last, so a missing signal throws after the ports
        /// exist.
        /// </summary>
        private void MakeIO(Guid nodeInstanceGuid, Guid varGuid, Guid flowOutputId, Guid flowOutputRef, Guid oldValueOutputId, Guid oldValueOutputRef, Guid newValueOutputId, Guid newValueOutputRef)
        {
            //Execution Output
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);
       
            //Old Value Output
            m_OldValueOutput = new StringOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, GetOldValue, false, "Text");
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            Outputs.Add(m_OldValueOutput);
  
            //New Value Output
            m_NewValueOutput = new StringOutput(NodeTree, nodeInstanceGuid, newValueOutputId, GetNewValue, false, "Text");
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add(m_NewValueOutput);

            StringSignal signal = SignalsManager.Instance.GetValueByGuid(varGuid) as StringSignal;
            if(signal != null)
            {
                signal.OnValueChanged += OnValueChanged;
            }
            else
            {
                m_IsValid = false;
                // m_VarGuid is set by both constructors before MakeIO, so the message names the
                // guid looked up.
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        public override bool Validate()
        {
            StringSignal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as StringSignal;
            m_IsValid = signal != null; 
            return m_IsValid;
        }

        /// <summary>
        /// Re-resolves m_VarGuid to unsubscribe; without this the signal would keep a delegate to
        /// the destroyed node and run it on the next change.
        /// </summary>
        public override void DestroyNode()
        {
            var signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as StringSignal;
            if (signal != null)
            {
                signal.OnValueChanged -= OnValueChanged;
            }
            base.DestroyNode();
        }

        public void RunAction()
        {
            Run();
        }

        private String GetOldValue()
        {
            return m_OldValue;
        }

        private String GetNewValue()
        {
            return m_NewValue;
        }

        /// <summary>
        /// Example: a change from "a" to "b" stores both, then runs the flow so downstream nodes
        /// pulling Old Value and New Value get "a" and "b".
        /// </summary>
        private void OnValueChanged(String oldValue, String newValue)
        {
            m_OldValue = oldValue;
            m_NewValue = newValue;
            RunAction();
        }
    }
}
