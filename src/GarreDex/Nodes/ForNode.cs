/*
 * Implements a counted loop node that runs its loop output synchronously for each index from
 * "from" to "to" inclusive. The current value is exposed live on the index output. A wall-clock
 * limit guards the loop: by default 0.2 seconds, replaced by the "max time" input when that input
 * is connected. When the limit is exceeded, the loop logs a warning and stops early. Either way,
 * it then runs the completed output.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class ForNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "d3a4b5c6-7e8f-4a9b-8c1d-2f3e4b5c6d7f"; } }
        public static string NODE_CLASS_NAME { get { return "For Loop"; } }
        public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        private int m_CurrentIndex;
        /// <summary>
        /// Seconds, compared against elapsed Time.realtimeSinceStartup, so it measures real time
        /// rather than frame time.
        /// </summary>
        private const float TIMEOUT = 0.2f; // 200 ms default timeout

        private InputBase m_FlowInput;
        private InputBase m_StartValueInput;
        private InputBase m_EndValueInput;
        private InputBase m_IncrementInput;
        private InputBase m_TimeoutInput;
        private OutputBase m_LoopBodyOutput;
        private OutputBase m_ExitFlowOutput;
        private IntOutput m_CurrentIndexOutput;

        static ForNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Int,  // start
                NodeFactory.VarType.Int,  // end
                NodeFactory.VarType.Int,     // increment
                NodeFactory.VarType.Float // timeout
            };

            m_OutputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,   // exit
                NodeFactory.VarType.Flow,   // loop body
                NodeFactory.VarType.Int    // current index
            };
        }

        public ForNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        public ForNode(NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "";
            m_FlowInput.RunAction = RunAction;

            m_StartValueInput = Inputs[1];
            m_StartValueInput.DisplayName = "from";

            m_EndValueInput = Inputs[2];
            m_EndValueInput.DisplayName = "to";

            m_IncrementInput = Inputs[3];
            m_IncrementInput.DisplayName = "increment";

            m_TimeoutInput = Inputs[4];
            m_TimeoutInput.DisplayName = "max time";

            m_ExitFlowOutput = Outputs[0];
            m_ExitFlowOutput.DisplayName = "completed";

            m_LoopBodyOutput = Outputs[1];
            m_LoopBodyOutput.DisplayName = "loop";

            m_CurrentIndexOutput = Outputs[2] as IntOutput;
            m_CurrentIndexOutput.DisplayName = "index";
            // The lambda reads the field at access time. Nodes read during the body see the
            // current index, and after the loop the output holds the value that ended it.
            m_CurrentIndexOutput.SetGetValueFunc(() => m_CurrentIndex);
        }

        public void RunAction()
        {
            // Start and end are read once per run, so changing them inside the loop body does not
            // change the bounds.
            int start = m_StartValueInput.GetInt();
            int end = m_EndValueInput.GetInt();

            m_CurrentIndex = start;

            double startTime = Time.realtimeSinceStartup;
            double timeout = TIMEOUT;

            // The end is inclusive. For example, from 0 to 3 with step 1 runs the body at 0, 1, 2
            // and 3, and stops when the index becomes 4. If start is greater than end, the body
            // never runs.
            while (m_CurrentIndex <= end)
            {
                // The timeout input is re-read on every iteration while connected.
                if (m_TimeoutInput != null && m_TimeoutInput.HasValidConnection())
                {
                    timeout = m_TimeoutInput.GetFloat();
                }
                // The check runs before each body call, so one slow body call is not interrupted.
                // The loop only notices the timeout at the next check.
                if ((Time.realtimeSinceStartup - startTime) > timeout)
                {
                    double delta = Time.realtimeSinceStartup - startTime;
                    Debug.LogWarning($"For loop timed out after {delta} seconds.");
                    break;
                }

                RunFlowOutput(m_LoopBodyOutput);

                // The default step of 1 applies when the increment input is unconnected. A
                // connected value of 0 is replaced by 1. With a step of 3, from 0 to 10 visits 0,
                // 3, 6 and 9, and stops at 12.
                int inc = 1;
                if (m_IncrementInput != null && m_IncrementInput.HasValidConnection())
                {
                    inc = m_IncrementInput.GetInt();
                    if (inc == 0) inc = 1; // prevent zero increment
                }
                m_CurrentIndex += inc;
            }

            RunFlowOutput(m_ExitFlowOutput);
        }
    }
}
