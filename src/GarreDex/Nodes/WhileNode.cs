/*
 * Repeats a loop-body flow output while a boolean input stays true, then fires a completion flow
 * output. A flow pulse on input 0 calls RunAction. RunAction re-reads the condition before every
 * iteration and stops early once the elapsed real time exceeds a limit: 0.2 seconds by default, or
 * the connected max time input.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Nodes.Utils;
using GarreDex.Nodes;
using UnityEngine;

namespace GarreDex.Nodes
{
    public class WhileNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get => "e3a4b5c6-7e8f-4a9b-8c1d-2f3e4b5c6d7f"; }
        public static string NODE_CLASS_NAME { get => "While Loop"; }

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // statics
        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        /// <summary>
        /// This fallback limit in seconds is used when the max time input has no valid connection.
        /// </summary>
        private const float TIMEOUT = 0.2f;
        #region
        private InputBase m_FlowInput;
        private InputBase m_ConditionInput;
        private InputBase m_TimeoutInput;
        private OutputBase m_LoopBodyOutput;
        private OutputBase m_ExitFlowOutput;

        #endregion

        static WhileNode()
        {
            List<NodeFactory.VarType> inputVars = new List<NodeFactory.VarType>();
            inputVars.Add(NodeFactory.VarType.Flow);
            inputVars.Add(NodeFactory.VarType.Bool);
            inputVars.Add(NodeFactory.VarType.Float);
            m_InputTypes = inputVars;
            List<NodeFactory.VarType> outputVars = new List<NodeFactory.VarType>();
            outputVars.Add(NodeFactory.VarType.Flow);
            outputVars.Add(NodeFactory.VarType.Flow);
            m_OutputTypes = outputVars;
        }

        public WhileNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        public WhileNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "";
            m_FlowInput.RunAction = RunAction;
            m_ConditionInput = Inputs[1];
            m_ConditionInput.DisplayName = "condition";
            m_TimeoutInput = Inputs[2];
            m_TimeoutInput.DisplayName = "max time";

            // Output 0 is the completed flow and output 1 the loop body; both are Flow in the type
            // list, so swapping these indices swaps which flow each name fires.
            m_ExitFlowOutput = Outputs[0];
            m_ExitFlowOutput.DisplayName = "completed";
            m_LoopBodyOutput = Outputs[1];
            m_LoopBodyOutput.DisplayName = "loop";
        }

        public void RunAction()
        {
            // Time.realtimeSinceStartup keeps advancing while the loop runs inside one frame, so
            // the elapsed time bounds the loop in wall-clock seconds.
            double startTime = Time.realtimeSinceStartup;
            double timeOut = TIMEOUT;
            while (m_ConditionInput.GetBool())
            {
                // The limit is read again on every pass, so a connected value can change while the
                // loop runs.
                if (m_TimeoutInput != null && m_TimeoutInput.HasValidConnection())
                    timeOut = m_TimeoutInput.GetFloat();

                // The check comes before the body. With a 0.5 second limit and a body taking 0.1
                // seconds, the body runs about six times before the warning. A negative limit ends
                // the loop before the body runs at all.
                if ((Time.realtimeSinceStartup - startTime) > timeOut)
                {
                    double time = Time.realtimeSinceStartup - startTime;
                    Debug.LogWarning($"While loop timed out after {time} seconds.");
                    break;
                }

                RunFlowOutput(m_LoopBodyOutput);
            }
            // The completed output fires both after the condition turns false and after a timeout.
            RunFlowOutput(m_ExitFlowOutput);
        }
    }

}
