/*
 * Setter and reader for an int signal. A flow into the Set input writes the Value input into the
 * signal and then continues through the flow output, while the Value output reads the signal's
 * current value whenever pulled. The signal is resolved once at construction, and the constructor
 * throws when it is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class IntSignalNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "d10d6027-df06-4e6f-8190-4e6720ddf2b2"; } }
        public static string NODE_CLASS_NAME { get { return "Int Signal"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName {get{ return NODE_CLASS_NAME; } }
        static public bool IsSearchable { get { return false; } }

        /// <summary>
        /// MakeIO reads ports by index: inputs flow then int, outputs flow then int, with the
        /// IntOutput cast applied to Outputs[1].
        /// </summary>
        static private List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>() {NodeFactory.VarType.Flow, NodeFactory.VarType.Int};
        static private List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>() {NodeFactory.VarType.Flow, NodeFactory.VarType.Int};

        static public List<NodeFactory.VarType> InputTypes {get => m_InputTypes;}
        static public List<NodeFactory.VarType> OutputTypes {get => m_OutputTypes;}

        InputBase m_FlowInput;
        InputBase m_IntInput;
        OutputBase m_FlowOutput;
        IntOutput m_IntOutput;
 
        private Guid m_VarGuid;
        private IntSignal m_IntSignal;

        public IntSignalNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid(), null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_VarGuid = varGuid;
            FindSignal();
        }

        public IntSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
        : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            String varGuidStr = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = Guid.Parse(varGuidStr);
            FindSignal();
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            //Execution Input
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "Set";
            // Binding RunAction here is what makes an incoming flow perform the write.
            m_FlowInput.RunAction = RunAction;
 
            //Int Input
            m_IntInput = Inputs[1];
            m_IntInput.DisplayName = "Value";
   
            //Execution Output
            m_FlowOutput = Outputs[0];
 
            //Int Output
            m_IntOutput = Outputs[1] as IntOutput;
            m_IntOutput.DisplayName = "Value";
            m_IntOutput.SetGetValueFunc(GetValue);
        }

        /// <summary>
        /// The cached reference serves both RunAction and GetValue; the throw aborts construction.
        /// </summary>
        void FindSignal()
        {
            m_IntSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as IntSignal;
            if (m_IntSignal == null)
            {
                m_IsValid = false;
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        /// <summary>
        /// Checks the registry afresh, independent of m_IntSignal.
        /// </summary>
        public override bool Validate()
        {
            IntSignal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as IntSignal;
            m_IsValid = signal != null; 
            return m_IsValid;
        }

        /// <summary>
        /// The write precedes Run, so it happens before anything downstream of the flow output;
        /// with input 7, ChangeValue(7) is called and then flow continues.
        /// </summary>
        private void RunAction()
        {
            m_IntSignal?.ChangeValue(m_IntInput.GetInt());
            Run();
        }

        /// <summary>
        /// Reads from the signal rather than from the input, so the output follows the signal's
        /// value however it was set.
        /// </summary>
        private int GetValue()
        {
            if(m_IntSignal == null)
            {
                Debug.LogError($"m_IntValue is null.");
                return 0;
            }

            return m_IntSignal.Value;
        }
    }
}
