/*
 * Adds or subtracts two Vector4 inputs and exposes the result as a Vector4 output, with the choice
 * coming from a dropdown. Construction sets the dropdown's operation, defaulting to "+". MakeIO
 * labels the inputs a and b and binds Calc as the output's value function, so each evaluation uses
 * whatever operation the dropdown holds at that moment.
 */
namespace GarreDex.Nodes
{
    using IO;
    using System;
    using FileIO;
    using UnityEngine;
    using Utils;
    using System.Collections.Generic;
    using static NodeFactory;

    public class MathOperationsV4V4Node : NodeBase
    {
        public static string NODE_GUID => "c388539d-8ce1-4785-849e-0a836d77e999";
        public static string NODE_CLASS_NAME => "(x,y,z,w)?(x,y,z,w)";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // List of all possible input types for the node
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            VarType.Vector4,
            VarType.Vector4,
        };

        // Accessor for inputTypes
        public static List<VarType> InputTypes => m_InputTypes;

        // List of all possible output types for the node
        private static List<VarType> m_OutputTypes = new List<VarType>()
        {
            VarType.Vector4
        };

        // Accessor for outputTypes
        public static List<VarType> OutputTypes => m_OutputTypes; 

        // Inputs.
        private IO.InputBase m_AVector = null;
        private IO.InputBase m_BVector = null;
        private IO.Vector4Output m_ResultOutput = null;
        private NodeOperationDropdown m_OperationHandler = null;  // Drop down box.
        /// <summary>
        /// Calc checks only for "+"; "-" and any other value subtract.
        /// </summary>
        private static List<string> m_OperationList = new List<string>()    // List of operations for the dropdown.
        {
            "+",
            "-",
        };

        public MathOperationsV4V4Node(NodeTree nodeTree, Guid nodeInstanceGuid) : 
            base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // Create the drop down box
            m_OperationHandler = new NodeOperationDropdown( "+", "a", "b", m_OperationList);
        }

        public MathOperationsV4V4Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // Falls back to "+" when the entry stores no extra string id.
            string operationValue = nodeFileEntry.ExtraDataStringId == NodeTree.INVALID_GUID ? "+" : nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            m_OperationHandler = new NodeOperationDropdown(operationValue, "a", "b", m_OperationList);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {

            // Inputs[0] becomes a and Inputs[1] becomes b, matching the two Vector4 slots in
            // m_InputTypes.
            m_AVector = Inputs[0];
            m_AVector.DisplayName = "a";
            m_BVector = Inputs[1];
            m_BVector.DisplayName = "b";
            m_ResultOutput = Outputs[0] as IO.Vector4Output;
            m_ResultOutput.DisplayName = "result";
            m_ResultOutput.SetGetValueFunc(Calc);
        }

        private Vector4 Calc()
        {
            // Both inputs are read as Vector4 on every call; nothing is cached between
            // evaluations.
            Vector4 a = m_AVector.GetVector4();
            Vector4 b = m_BVector.GetVector4();

            // The operation is component-wise: a = (1, 2, 3, 4) and b = (4, 3, 2, 1) give (5, 5,
            // 5, 5) for "+" and (-3, -1, 1, 3) otherwise.
            if (m_OperationHandler.Operation == "+")
                return a + b;
            else
                return a - b;
        }
    }
}
