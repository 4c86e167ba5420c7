/*
 * Writes the string on its second input to the Unity console each time its flow input fires, then
 * calls Run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using static GarreDex.Nodes.NodeFactory;

namespace GarreDex.Nodes
{
    public class DebugNode : NodeBase
    {
        private static List<VarType> m_InputTypes;
        private static List<VarType> m_OutputTypes;

        private InputBase m_StringInput;

        public static string NODE_GUID { get { return "a3a75ccb-ebd1-46a7-934d-d4243280a056"; } }
        public static string NODE_CLASS_NAME { get { return "Debug"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }
        public static List<VarType> InputTypes { get { return m_InputTypes; } }
        public static List<VarType> OutputTypes { get { return m_OutputTypes; } }

        public DebugNode(NodeTree nodeTree,  Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        public DebugNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        /// <summary>
        /// Input order matters. MakeIO binds input 0 as the flow trigger and reads the message from
        /// input 1.
        /// </summary>
        static DebugNode()
        {
            m_InputTypes = new List<VarType>();
            m_OutputTypes = new List<VarType>();

            // Inputs
            m_InputTypes.Add(VarType.Flow);
            m_InputTypes.Add(VarType.String);

            // Outputs
            m_OutputTypes.Add(VarType.Flow);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {

            // Assigning RunAction on the flow input is what makes RunAction execute. The string
            // input is read only at that moment, so its value is pulled when the node is
            // triggered.
            Inputs[0].RunAction = RunAction;
            m_StringInput = Inputs[1];
        }

        public void RunAction()
        {
            // The message is logged before Run, so it appears ahead of anything Run sets off.
            Debug.Log(m_StringInput.GetString());
            Run();
        }
    }
}
