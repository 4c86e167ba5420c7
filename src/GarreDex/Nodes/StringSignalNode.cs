/*
 * Node that writes a string into a signal found by GUID in SignalsManager and exposes that
 * signal's current value. Both constructors store the GUID and then call FindSignal, which caches
 * the signal and throws when the lookup fails. Firing the Set flow input calls RunAction, which
 * pushes the Value input into the cached signal before continuing the flow. The Value output reads
 * the signal through GetValue each time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class StringSignalNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "81ed2705-b96d-49f1-bf9e-f134ead387c5";
        public static string NODE_CLASS_NAME => "String Signal";

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;
        public static bool IsSearchable => false;

        /// <summary>
        /// Shared by every instance and passed to the base constructor. The Flow-then-String order
        /// here is the order MakeIO assumes when it reads Inputs and Outputs by index.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes;
        static List<NodeFactory.VarType> m_OutputTypes;

        IO.InputBase m_FlowInput;
        IO.OutputBase m_FlowOutput;

        IO.InputBase m_StringInput;
        IO.StringOutput m_StringOutput;

        static StringSignalNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.String,
            };

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.String,
            };
        }

        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        Guid m_VarGuid;
        /// <summary>
        /// Cached by FindSignal, so RunAction and GetValue use this reference instead of repeating
        /// the lookup.
        /// </summary>
        StringSignal m_StringSignal;

        public StringSignalNode(NodeTree nodeTree, Guid varGuid) :
            base(
                  nodeTree,
                  Guid.NewGuid(),
                  null,
                  m_InputTypes,
                  m_OutputTypes,
                  VarMode.notAVariable)
        {
            m_VarGuid = varGuid;
            FindSignal();
        }

        public StringSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(
                  nodeTree,
                  nodeFileEntry.Identity,
                  nodeFileEntry,
                  m_InputTypes,
                  m_OutputTypes,
                  VarMode.notAVariable)
        {
            // When the entry has no extra-data string, an empty GUID's text is used so that
            // Guid.Parse below does not fail on a missing value. FindSignal then decides whether
            // the node can be built.
            string extraDataString = (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();
            m_VarGuid = Guid.Parse(extraDataString);
            FindSignal();
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry = null)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "Set";
            m_FlowInput.RunAction = RunAction;

            m_StringInput = Inputs[1];
            m_StringInput.DisplayName = "Value";

            m_FlowOutput = Outputs[0];

            // The value is not stored here but pulled on demand through GetValue.
            m_StringOutput = Outputs[1] as StringOutput;
            m_StringOutput.DisplayName = "Value";
            m_StringOutput.SetGetValueFunc(GetValue);
        }

        void FindSignal()
        {
            // The as cast counts a signal of another type as missing, so a GUID that names a
            // Vector2Signal also ends in the exception below.
            m_StringSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as StringSignal;
            if (m_StringSignal == null)
            {
                m_IsValid = false;
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        public override bool Validate()
        {
            // Only reports whether the GUID currently resolves to a StringSignal. The cached
            // m_StringSignal is left as it was.
            StringSignal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as StringSignal;
            m_IsValid = signal != null;

            return m_IsValid;
        }

        void RunAction()
        {
            // The write comes before Run, so a node reached through the flow output reads the
            // updated signal. With no cached signal the write is skipped, but the flow still
            // continues.
            m_StringSignal?.ChangeValue(m_StringInput.GetString());
            Run();
        }

        string GetValue()
        {
            // Returns an empty string instead of throwing when no signal is cached.
            if (m_StringSignal == null)
            {
                Debug.LogError("m_StringValue is null.");
                return "";
            }

            return m_StringSignal.Value;
        }
    }
}
