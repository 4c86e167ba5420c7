/*
 * Implements a flow node that accumulates frame time each time its start input is triggered. Once
 * the total reaches the duration input, it fires its on-delay output on that run and on every
 * later run until the reset input zeroes the timer. The base class creates the ports from the
 * static type lists. MakeIO binds them by index: start, reset and duration inputs, with the
 * on-delay flow at Outputs[1] and the remaining-time float at Outputs[2].
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class DelayNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "479524f2-0d89-40c5-a5df-d599106d562b"; } }
        public static string NODE_CLASS_NAME { get { return "Delay"; } }
        public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        /// <summary>
        /// Accumulated seconds. This is per-instance state, starting at 0, and it is cleared only
        /// by ResetTimer.
        /// </summary>
        private float m_PassedTime;

        private InputBase m_StartInput;
        private InputBase m_ResetInput;
        private InputBase m_DurationInput;

        private OutputBase m_OnDelayOutput;
        private FloatOutput m_RemainingDurationOutput;

        static DelayNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Float,
            };
            m_OutputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Float,
            };
        }
        public DelayNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        public DelayNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_StartInput = Inputs[0];
            m_StartInput.RunAction = RunAction;

            m_ResetInput = Inputs[1];
            m_ResetInput.RunAction = ResetTimer;

            m_DurationInput = Inputs[2];


            m_OnDelayOutput = Outputs[1];

            m_RemainingDurationOutput = Outputs[2] as FloatOutput;
            // Remaining time is computed when the output is read, not stored.
            m_RemainingDurationOutput.SetGetValueFunc(CalcRemaining);
        }

        public void RunAction()
        {
            // Time.deltaTime is the last frame's duration, so the count tracks real time only if
            // start is triggered once per frame. For example, at 60 fps with a duration of 1, the
            // delay fires on roughly the 60th run. Triggering twice in one frame adds that frame's
            // time twice.
            m_PassedTime += Time.deltaTime;

            Run();

            // m_PassedTime keeps growing past the duration. Once the condition holds, it stays
            // true and fires on every run until reset.
            if (m_PassedTime >= m_DurationInput.GetFloat() && m_OnDelayOutput.HasValidConnection())
            {
                RunFlowOutput(m_OnDelayOutput);
            }
        }

        private void ResetTimer()
        {
            m_PassedTime = 0;
        }

        /// <summary>
        /// Worked examples with a duration of 2: passed 0.5 gives 1.5, and passed 3 gives -1, which
        /// is clamped up to 0.
        /// </summary>
        private float CalcRemaining()
        {
            return Mathf.Clamp(m_DurationInput.GetFloat() - m_PassedTime, 0, m_DurationInput.GetFloat());
        }
    }
}
