/*
 * Turns changes of a bool input signal into a graph event. The node resolves its signal from the
 * guid in its extra data and subscribes to the signal's change event; each change stores the old
 * and new values and runs the node, continuing through the flow output. The two bool outputs read
 * those stored values through delegates set in MakeIO. Construction throws when the guid names no
 * InputSignal, DestroyNode drops the subscription, and SetExtraData moves it to the newly named
 * signal.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;
using Newtonsoft.Json;

namespace GarreDex.Nodes
{
    public class InputSignalEventNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "1da624be-f14a-4a36-b75d-695f560eb452"; } }
        public static string NODE_CLASS_NAME { get { return "Input Signal Event"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName {get{ return NODE_CLASS_NAME; } }

        static private List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>() {};
        /// <summary>
        /// MakeIO reads Outputs[0] as flow and Outputs[1] and [2] as BoolOutputs, so this order
        /// must stay in step with it.
        /// </summary>
        static private List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow,
            NodeFactory.VarType.Bool,
            NodeFactory.VarType.Bool,
        };

        static public bool IsSearchable { get { return false; } }
        static public List<NodeFactory.VarType> InputTypes {get => m_InputTypes;}
        static public List<NodeFactory.VarType> OutputTypes {get => m_OutputTypes;}

        OutputBase m_FlowOutput;
        BoolOutput m_OldValueOutput;
        BoolOutput m_NewValueOutput;
        private bool m_OldValue;
        private bool m_NewValue;
        private ExtraData m_ExtraData;

        private class ExtraData {public Guid VarGuid;}

        public InputSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid(), null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_ExtraData = new ExtraData() {VarGuid = varGuid};
            BindCallbacks();
        }

        public InputSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
        : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // The extra-data JSON is looked up in the file's string list by the entry's
            // ExtraDataStringId.
            String extraData = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_ExtraData = JsonConvert.DeserializeObject<ExtraData>(extraData);
            BindCallbacks();
        }

        /// <summary>
        /// Until the first change event both value outputs read false, the default of the backing
        /// fields.
        /// </summary>
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            //Execution Output
            m_FlowOutput = Outputs[0];
            m_FlowOutput.DisplayName = "On Value Changed";
 
            //Old Value Output
            m_OldValueOutput = Outputs[1] as BoolOutput;
            m_OldValueOutput.DisplayName = "Old Value";
    
            //New Value Output
            m_NewValueOutput = Outputs[2] as BoolOutput;
            m_NewValueOutput.DisplayName = "New Value";

            m_OldValueOutput.SetGetValueFunc(()=>{return m_OldValue;});
            m_NewValueOutput.SetGetValueFunc(()=>{return m_NewValue;});
        }

        /// <summary>
        /// On a missing signal the node is marked invalid and the exception aborts the calling
        /// constructor.
        /// </summary>
        void BindCallbacks()
        {
            InputSignal signal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as InputSignal;
            if(signal != null)
            {
                // Subscribed once per construction; SetExtraData moves this subscription when it
                // changes the guid.
                signal.OnValueChanged += OnValueChanged;
            }
            else
            {
                m_IsValid = false;
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_ExtraData.VarGuid} ) is null.");
            }
        }

        /// <summary>
        /// Re-resolves the guid on each call, so the result follows SignalsManager's current
        /// contents.
        /// </summary>
        public override bool Validate()
        {
            InputSignal signal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as InputSignal;
            m_IsValid = signal != null; 
            return m_IsValid;
        }

        /// <summary>
        /// Unsubscribing first keeps the signal from running a destroyed node on its next change.
        /// </summary>
        public override void DestroyNode()
        {
            var signal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as InputSignal;
            if (signal != null)
            {
                signal.OnValueChanged -= OnValueChanged;
            }
            base.DestroyNode();
        }

        /// <summary>
        /// Values are stored before Run so downstream nodes pulling Old Value and New Value see
        /// this change; a false-to-true change yields false and true.
        /// </summary>
        private void OnValueChanged(bool oldValue, bool newValue)
        {
            m_OldValue = oldValue;
            m_NewValue = newValue;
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

        /// <summary>
        /// The old signal is unsubscribed while m_ExtraData still holds its guid, and only then is
        /// m_ExtraData replaced. An unresolved new guid leaves the node unsubscribed without
        /// throwing, unlike BindCallbacks.
        /// </summary>
        public override void SetExtraData(string extraData)
        {
            InputSignal oldSignal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as InputSignal;
            if(oldSignal != null) oldSignal.OnValueChanged -= OnValueChanged;
            m_ExtraData = JsonConvert.DeserializeObject<ExtraData>(extraData);
            InputSignal newSignal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as InputSignal;
            if(newSignal != null) newSignal.OnValueChanged += OnValueChanged;
        }
    }
}
