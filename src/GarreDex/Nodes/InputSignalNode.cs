/*
 * Exposes the current value of a bool input signal as a pull-only output labeled "pressed". Both
 * constructors resolve the signal once by guid and keep the reference, and a failed lookup throws.
 * The output delegate then reads the signal's Value each time a downstream node asks, so no change
 * events are involved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class InputSignalNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "5045d1c5-2e9a-4a18-917f-d625f8b1997a"; } }
        public static string NODE_CLASS_NAME { get { return "Input Signal"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName {get{ return NODE_CLASS_NAME; } }

        static private List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>() {};
        /// <summary>
        /// A single bool output; MakeIO casts Outputs[0] to BoolOutput.
        /// </summary>
        static private List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Bool,
        };

        static public bool IsSearchable { get { return false; } }
        static public List<NodeFactory.VarType> InputTypes {get => m_InputTypes;}
        static public List<NodeFactory.VarType> OutputTypes {get => m_OutputTypes;}

        BoolOutput m_BoolOutput;
        private Guid m_VarGuid;
        /// <summary>
        /// Cached at construction; GetValue reads it, while Validate looks the guid up afresh.
        /// </summary>
        private InputSignal m_InputSignal;

        public InputSignalNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid(), null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_VarGuid = varGuid;
            FindSignal();
        }

        public InputSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
        : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // Unlike the bool event node, the stored string is parsed directly as a guid;
            // Guid.Parse throws on a malformed string.
            String varGuidStr = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = Guid.Parse(varGuidStr);
            FindSignal();
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_BoolOutput = Outputs[0] as BoolOutput;
            m_BoolOutput.DisplayName = "pressed";
            m_BoolOutput.SetGetValueFunc(GetValue);
        }

        /// <summary>
        /// Leaves m_IsValid false and throws, so a node without its signal never finishes
        /// construction.
        /// </summary>
        void FindSignal()
        {
            m_InputSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as InputSignal;
            if (m_InputSignal == null)
            {
                m_IsValid = false;
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        /// <summary>
        /// Checks the registry rather than the cached reference.
        /// </summary>
        public override bool Validate()
        {
            InputSignal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as InputSignal;
            m_IsValid = signal != null; 
            return m_IsValid;
        }

        /// <summary>
        /// Returns the signal's live value on every pull; the null branch logs and yields false.
        /// </summary>
        private bool GetValue()
        {
            if(m_InputSignal == null)
            {
                Debug.LogError($"m_InputSignal is null.");
                return false;
            }

            return m_InputSignal.Value;
        }
    }
}
