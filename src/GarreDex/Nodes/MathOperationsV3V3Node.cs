/*
 * Combines two Vector3 inputs into one Vector3 output by addition, subtraction or cross product,
 * with the choice made through a dropdown. The constructors set the operation, defaulting to "+".
 * MakeIO labels the inputs a and b and binds Calc as the output's value function. Calc tests for
 * "+" and "-" by name and treats anything else as the cross product.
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

    public class MathOperationsV3V3Node : NodeBase
    {
        public static string NODE_GUID => "56b22f10-c34f-43c6-be58-452dd9315592";
        public static string NODE_CLASS_NAME => "(x,y,z)?(x,y,z)";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // List of all possible input types for the node
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            VarType.Vector3,
            VarType.Vector3,
        };

        // Accessor for inputTypes
        public static List<VarType> InputTypes => m_InputTypes;

        // List of all possible output types for the node
        private static List<VarType> m_OutputTypes = new List<VarType>()
        {
            VarType.Vector3,
        };

        // Accessor for outputTypes
        public static List<VarType> OutputTypes => m_OutputTypes; 

        // Inputs.
        private IO.InputBase m_AVector = null;
        private IO.InputBase m_BVector = null;
        private IO.Vector3Output m_ResultOutput = null;
        private NodeOperationDropdown m_OperationHandler = null;  // Drop down box.
        /// <summary>
        /// The "X" entry has no explicit test in Calc; the final else branch handles it.
        /// </summary>
        private static List<string> m_OperationList = new List<string>()    // List of operations for the dropdown.
        {
            "+",
            "-",
            "X",
        };

        public MathOperationsV3V3Node(NodeTree nodeTree, Guid nodeInstanceGuid) : 
            base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // Create the drop down box
            m_OperationHandler = new NodeOperationDropdown( "+", "a", "b", m_OperationList);
        }

        public MathOperationsV3V3Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // A missing stored string gives "+"; otherwise the name comes from the file's string
            // list.
            string operationValue = nodeFileEntry.ExtraDataStringId == NodeTree.INVALID_GUID ? "+" : nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            m_OperationHandler = new NodeOperationDropdown(operationValue, "a", "b", m_OperationList);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {

            // Order matters for "-" and for the cross product: Inputs[0] is a and Inputs[1] is b.
            m_AVector = Inputs[0];
            m_AVector.DisplayName = "a";
            m_BVector = Inputs[1];
            m_BVector.DisplayName = "b";
            m_ResultOutput = Outputs[0] as IO.Vector3Output;
            m_ResultOutput.DisplayName = "result";
            m_ResultOutput.SetGetValueFunc(Calc);
        }

        /// <summary>
        /// The cross product is a × b: (1, 0, 0) X (0, 1, 0) gives (0, 0, 1), while swapping the
        /// inputs gives (0, 0, -1).
        /// </summary>
        private Vector3 Calc()
        {
            Vector3 a = m_AVector.GetVector3();
            Vector3 b = m_BVector.GetVector3();

            // For a = (1, 2, 3) and b = (4, 5, 6), "+" gives (5, 7, 9) and "-" gives (-3, -3, -3).
            if (m_OperationHandler.Operation == "+")
                return a + b;
            else if (m_OperationHandler.Operation == "-")
                return a - b;
            else
                return Vector3.Cross(a, b);
        }
    }
}
