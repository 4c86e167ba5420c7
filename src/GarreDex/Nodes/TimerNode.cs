/*
 * Accumulates time across flow pulses. Each pulse on the start input adds the current
 * Time.deltaTime to a running total and passes the flow on. A pulse on the reset input sets the
 * total back to zero without passing any flow. The total only grows when the start input fires.
 * For example, firing once per frame for 60 frames of 1/60 s adds up to about 1 second. Like
 * ReplaceTextNode, it builds its own ports in AddIO from fresh or loaded Guids. The total always
 * starts at 0.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class TimerNode : NodeBase, INodeBase
    {
        #region static
        public static string NODE_GUID { get { return "4685ffe9-90a8-4d26-8c8b-3054bb0e718a"; } }
        public static string NODE_CLASS_NAME { get { return "Timer"; } }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        static TimerNode()
        {
            // Input 0 advances the timer and input 1 resets it. AddIO adds the ports in this same
            // order.
            m_InputTypes = new List<NodeFactory.VarType>()
            {
               NodeFactory.VarType.Flow,//start
               NodeFactory.VarType.Flow,//reset
            };

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,//start
                NodeFactory.VarType.Float,//time
            };
        }

        #endregion

        #region variables

        /// <summary>
        /// Running total in seconds. It is read by the time output and changed only by RunAction
        /// and ResetAction.
        /// </summary>
        float m_Result = 0;

        InputBase m_ResetInput;
        #endregion

        #region functions

        /// <summary>
        /// New node: each port gets a fresh Guid and INVALID_GUID as its connection, so it starts
        /// unconnected.
        /// </summary>
        public TimerNode(NodeTree nodeTree, System.Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            AddIO(nodeInstanceGuid,
                System.Guid.NewGuid(), NodeTree.INVALID_GUID,//flow in
                System.Guid.NewGuid(), NodeTree.INVALID_GUID,//reset in
                System.Guid.NewGuid(), NodeTree.INVALID_GUID,//flow out
                System.Guid.NewGuid(), NodeTree.INVALID_GUID//time out
                );
        }


        /// <summary>
        /// Loading restores port identities and connections but not the accumulated total.
        /// </summary>
        public TimerNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            AddIO(nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,//flow in
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,//reset in
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,//flow out
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid//time out
                );

            GroupGuid = nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// Parameters come in pairs: each port's own Guid, followed by the Guid of the port it
        /// connects to.
        /// </summary>
        private void AddIO(System.Guid owner,
            System.Guid flowInId, System.Guid flowInConnectId,
            System.Guid resetInId, System.Guid ResetInConnectId,            
            System.Guid flowOutId, System.Guid flowOutConnectId,
            System.Guid timeTotalOutId, System.Guid timeTotalConnectionId            
            )
        {
            //input 0: flow input
            InputBase flowIn = new InputBase(NodeTree, owner, flowInId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            flowIn.OutputReference = flowInConnectId;
            // The start input's action adds time and continues the flow.
            flowIn.RunAction = RunAction;
            Inputs.Add(flowIn);

            //input 1: reset
            m_ResetInput = new InputBase(NodeTree, owner, resetInId, "reset", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_ResetInput.OutputReference = ResetInConnectId;
            // The reset input's action only zeroes the total.
            m_ResetInput.RunAction = ResetAction;
            Inputs.Add(m_ResetInput);


            //output 0: flow output
            OutputBase flowOut = new OutputBase(NodeTree, owner, flowOutId, "Start", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            flowOut.InputReference = flowOutConnectId;
            Outputs.Add(flowOut);

            //output 1:  decimal number
            OutputBase DecimalOut = new FloatOutput(NodeTree, owner, timeTotalOutId, () => { return m_Result; }, false, "Decimal Number");
            DecimalOut.InputReference = timeTotalConnectionId;
            DecimalOut.DisplayName = "total Seconds";
            Outputs.Add(DecimalOut);
        }

        public void RunAction()
        {
            // Adds the duration of the last frame. Two pulses in one frame with a delta of 0.02
            // add 0.04.
            m_Result += UnityEngine.Time.deltaTime;
            Run();
        }

        private void ResetAction()
        {
            // Run is not called, so flow stops at a reset.
            m_Result = 0;
        }

        #endregion
    }
}
