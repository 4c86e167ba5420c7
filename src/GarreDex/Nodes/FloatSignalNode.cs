/*
 * Binds a graph node to one float signal found by Guid in SignalsManager. A flow into the Set
 * input writes the Value input to the signal and then calls Run, and reading the Value output
 * returns the signal's current value. Both constructors resolve the signal straight away through
 * FindSignal, which throws when no float signal matches.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class FloatSignalNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "58703b0a-6a45-4f9b-aeb1-9cd8612c5762";
        public static string NODE_CLASS_NAME => "Float Signal";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;
        
        public static bool IsSearchable => false;
        
        /// <summary>
        /// Shared by every instance and passed to the base constructor; MakeIO reads the pins by
        /// these positions, flow at index 0 and float at index 1.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow,
            NodeFactory.VarType.Float,
        };

        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Flow,
            NodeFactory.VarType.Float,
        };
        
        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;
        
        private InputBase m_FlowInput;
        private InputBase m_FloatInput;
        
        private OutputBase m_FlowOutput;
        private FloatOutput m_FloatOutput;
        
        private Guid m_VarGuid;
        
        private FloatSignal? m_FloatSignal;
        
        public FloatSignalNode(NodeTree nodeTree, Guid varGuid) :
            base(nodeTree, Guid.NewGuid(),  null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            this.m_VarGuid = varGuid;
            FindSignal();
        }

        public FloatSignalNode(NodeTree nodeTree, 
            FileIO.NodeFile nodeFile, 
            FileIO.NodeFileEntry nodeFileEntry) : 
            base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // The signal Guid is stored as a string in the file's string list under
            // ExtraDataStringId. When that id is INVALID_GUID, a fixed fallback string is parsed
            // instead, so Guid.Parse gets a well-formed value and the lookup in FindSignal decides
            // whether the node is usable.
            string uuidVal = (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID)
                ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId]
                : "00000000-0000-0000-0000-000000000000";

            m_VarGuid = Guid.Parse(uuidVal);
            
            FindSignal();
        }

        /// <summary>
        /// Names the pins and wires the callbacks: flow arriving on Set calls RunAction, and
        /// reading the Value output calls GetValue.
        /// </summary>
        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "Set";
            m_FlowInput.RunAction = RunAction;
            
            m_FloatInput = Inputs[1];
            m_FloatInput.DisplayName = "Value";
            
            m_FlowOutput = Outputs[0];
            m_FloatOutput = (Outputs[1] as FloatOutput)!;
            m_FloatOutput.DisplayName = "Value";
            m_FloatOutput.SetGetValueFunc(GetValue);
        }

        private void FindSignal()
        {
            m_FloatSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as FloatSignal;
            
            if (m_FloatSignal == null)
            {
                // Marks the node invalid before the exception leaves the calling constructor.
                m_IsValid = false;
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }
        
        public override bool Validate()
        {
            // Repeats the lookup without throwing and without replacing m_FloatSignal.
            var floatSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as FloatSignal;
            m_IsValid = floatSignal != null;
            return m_IsValid;
        }
        
        private void RunAction()
        {
            // Writes the value before Run is called; if no signal is held, the write is skipped
            // but Run still happens.
            m_FloatSignal?.ChangeValue(m_FloatInput.GetFloat());
            Run();
        }

        private float GetValue()
        {
            // Logs the problem and returns 0 instead of throwing.
            if (m_FloatSignal == null)
            {
                UnityEngine.Debug.LogError($"m_FloatSignal is null.");
                return 0.0f;
            }

            return m_FloatSignal.Value;
        }
    }
}
