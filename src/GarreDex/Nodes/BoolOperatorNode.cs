/*
 * Combines two boolean inputs with a logic operation picked from a dropdown and exposes the
 * outcome as one boolean output. Both constructors pass the shared static type lists (two Bool in,
 * one Bool out) to the base class. Each constructor sets up the dropdown with "AND" or with the
 * operation saved in the file, and MakeIO binds Calc as the value function of the result output.
 */
using System; 
using System.Collections.Generic; 

using UnityEngine;

using GarreDex.Nodes.FileIO; 

using GarreDex.Nodes.IO; 
using GarreDex.Nodes.Utils; 

namespace GarreDex.Nodes
{
    public class BoolOperatorNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get => "d4a5b6c7-8e9f-4a0b-9c1d-3e4f5b6c7d8e"; }
        public static string NODE_CLASS_NAME { get => "Boolean Operator"; }

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // statics
        private static List<NodeFactory.VarType> m_InputTypes;//arguments after input identifier
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        #region
        private InputBase m_AInput;
        private InputBase m_BInput;
        private BoolOutput m_ResultOutput;
        private NodeOperationDropdown m_OperationHandler; 
        /// <summary>
        /// Calc compares the chosen operation against these exact strings, so each entry needs a
        /// matching case label; an unmatched string gives false.
        /// </summary>
        private static List<string> m_OperationList = new List<string> { "AND", "OR", "NAND", "XOR", "NOR", "XNOR" };


        #endregion

        static BoolOperatorNode()
        {
            List<NodeFactory.VarType> inputVars = new List<NodeFactory.VarType>();
            inputVars.Add(NodeFactory.VarType.Bool);
            inputVars.Add(NodeFactory.VarType.Bool);
            m_InputTypes = inputVars;
            List<NodeFactory.VarType> outputVars = new List<NodeFactory.VarType>();
            outputVars.Add(NodeFactory.VarType.Bool);
            m_OutputTypes = outputVars;

        }

        public BoolOperatorNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_OperationHandler = new NodeOperationDropdown("AND", "a", "b", m_OperationList);

        }

        public BoolOperatorNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // The saved operation name comes from the file's string table; without a saved id the
            // node starts as AND, the same as a new node.
            string operationListData = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "AND";
            m_OperationHandler = new NodeOperationDropdown(operationListData, "a", "b", m_OperationList);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // Indices 0 and 1 follow the order of the two Bool entries in the input type list, and
            // the BoolOutput cast relies on the single Bool output type.
            m_AInput = Inputs[0];
            m_AInput.DisplayName = "A";
            m_BInput = Inputs[1];
            m_BInput.DisplayName = "B";

            m_ResultOutput = (BoolOutput)Outputs[0];
            m_ResultOutput.DisplayName = "result";
            m_ResultOutput.SetGetValueFunc(Calc);

        }

        bool Calc ()
        {
            // Both inputs are read before the switch, so each one is evaluated once per call
            // whatever the operation.
            bool a = m_AInput.GetBool(); 
            bool b = m_BInput.GetBool(); 
            bool result; 
            switch (m_OperationHandler.Operation)
            {
                case "AND":
                    result = (a && b); 
                    break; 

                case "OR":
                    result = (a || b);
                    break; 
                // For a = true and b = false: AND gives false, OR true, NAND true, XOR true, NOR
                // false and XNOR false.
                case "NAND": 
                    result = !(a && b);
                    break; 
                case "XOR":
                    result = (a ^ b);
                    break; 
                case "NOR":
                    result = !(a || b);
                    break; 
                case "XNOR":
                    // Two bools are equal exactly when both match, which is the negation of XOR.
                    result = (a == b);
                    break; 
                default: 
                    result = false; 
                    break;
            }

            return result; 
        }
    }

}
