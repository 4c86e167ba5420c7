/*
 * Node that writes a Vector2 into a signal found by GUID in SignalsManager and exposes that
 * signal's current value. Both constructors store the GUID and then call FindSignal, which caches
 * the signal and throws when the lookup fails. Firing the Set flow input calls RunAction, which
 * pushes the Value input into the cached signal and then continues the flow. The Value output
 * reads the signal through GetValue.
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
    public class Vector2SignalNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "a64c936e-3056-4322-9cfc-6c48564545ab";
        public static string NODE_CLASS_NAME => "Vector2 Signal";

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;
        public static bool IsSearchable => false;

        /// <summary>
        /// Flow then Vector2: this is the order MakeIO relies on when it reads Inputs and Outputs
        /// by index.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes;
        static List<NodeFactory.VarType> m_OutputTypes;

        InputBase m_FlowInput;
        InputBase m_Vector2Input;

        OutputBase m_FlowOutput;
        Vector2Output m_Vector2Output;

        static Vector2SignalNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Vector2,
            };

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Vector2,
            };
        }

        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        Guid m_VarGuid;
        /// <summary>
        /// Cached by FindSignal and used by RunAction and GetValue without a fresh lookup.
        /// </summary>
        Vector2Signal m_Vector2Signal;

        public Vector2SignalNode(NodeTree nodeTree, Guid varGuid) :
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

        public Vector2SignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(
                  nodeTree,
                  nodeFileEntry.Identity,
                  nodeFileEntry,
                  m_InputTypes,
                  m_OutputTypes,
                  VarMode.notAVariable)
        {
            // Missing extra data falls back to an empty GUID's text so that Guid.Parse does not
            // fail. FindSignal then decides whether the node can be built.
            string extraDataString = (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();
            m_VarGuid = Guid.Parse(extraDataString);
            FindSignal();
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry = null)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "Set";
            // Set is the only entry point that writes to the signal.
            m_FlowInput.RunAction = RunAction;

            m_Vector2Input = Inputs[1];
            m_Vector2Input.DisplayName = "Value";

            m_FlowOutput = Outputs[0];

            m_Vector2Output = Outputs[1] as Vector2Output;
            m_Vector2Output.DisplayName = "Value";
            // The Value output pulls the signal's current vector on each read through GetValue.
            m_Vector2Output.SetGetValueFunc(GetValue);
        }

        void FindSignal()
        {
            // The as cast counts a signal of another type as missing, which ends in the exception
            // below.
            m_Vector2Signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as Vector2Signal;
            if (m_Vector2Signal == null)
            {
                m_IsValid = false;
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        public override bool Validate()
        {
            // Reports whether the GUID resolves now, without replacing the cached m_Vector2Signal.
            Vector2Signal signal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as Vector2Signal;
            m_IsValid = signal != null;

            return m_IsValid;
        }

        void RunAction()
        {
            // The write comes before Run so that downstream nodes see the new vector. With no
            // cached signal the write is skipped, but the flow still runs.
            m_Vector2Signal?.ChangeValue(m_Vector2Input.GetVector2());
            Run();
        }

        Vector2 GetValue()
        {
            // Logs an error and returns (0, 0) rather than throwing when no signal is cached.
            if (m_Vector2Signal == null)
            {
                Debug.LogError("m_Vector2Signal is null.");
                return Vector2.zero;
            }

            return m_Vector2Signal.Value;
        }
    }
}
