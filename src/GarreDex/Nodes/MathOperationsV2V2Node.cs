/*
 * Combines two Vector2 inputs into one Vector2 output by adding or subtracting them, with the
 * choice made through a dropdown. The constructors set the dropdown operation, defaulting to "+".
 * MakeIO names the inputs a and b and binds Calc as the output's value function, so the operation
 * is read from the dropdown whenever Calc runs.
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

    public class MathOperationsV2V2Node : NodeBase
    {
        public static string NODE_GUID => "189a0e86-fd4e-44e1-91f9-d23d34e4eb21";
        public static string NODE_CLASS_NAME => "(x,y)?(x,y)";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // List of all possible input types for the node
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            VarType.Vector2,
            VarType.Vector2,
        };

        // Accessor for inputTypes
        public static List<VarType> InputTypes => m_InputTypes;

        // List of all possible output types for the node
        private static List<VarType> m_OutputTypes = new List<VarType>()
        {
            VarType.Vector2,
        };

        // Accessor for outputTypes
        public static List<VarType> OutputTypes => m_OutputTypes; 

        // Inputs.
        private IO.InputBase m_AVector = null;
        private IO.InputBase m_BVector = null;
        private IO.Vector2Output m_ResultOutput = null;
        private NodeOperationDropdown m_OperationHandler = null;  // Drop down box.
        /// <summary>
        /// Calc tests only for "+" by name; every other value subtracts.
        /// </summary>
        private static List<string> m_OperationList = new List<string>()    // List of operations for the dropdown.
        {
            "+",
            "-",
        };

        public MathOperationsV2V2Node(NodeTree nodeTree, Guid nodeInstanceGuid) : 
            base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // Create the drop down box
            m_OperationHandler = new NodeOperationDropdown( "+", "a", "b", m_OperationList);
        }

        public MathOperationsV2V2Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // With no stored string the operation is "+"; otherwise the saved name is taken from
            // the file's string list.
            string operationValue = nodeFileEntry.ExtraDataStringId == NodeTree.INVALID_GUID ? "+" : nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            m_OperationHandler = new NodeOperationDropdown(operationValue, "a", "b", m_OperationList);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // Input order follows m_InputTypes: index 0 is a and index 1 is b, and Calc relies on
            // that order when subtracting.
            m_AVector = Inputs[0];
            m_AVector.DisplayName = "a";
            m_BVector = Inputs[1];
            m_BVector.DisplayName = "b";
            m_ResultOutput = Outputs[0] as IO.Vector2Output;
            m_ResultOutput.DisplayName = "result";
            m_ResultOutput.SetGetValueFunc(Calc);
        }

        private Vector2 Calc()
        {
            Vector2 a = m_AVector.GetVector2();
            Vector2 b = m_BVector.GetVector2();

            // With a = (1, 2) and b = (3, 5), "+" gives (4, 7).
            if (m_OperationHandler.Operation == "+")
                return a + b;

            // Reached for "-" and for any unrecognised name; the same inputs give (-2, -3).
            return a - b;
        }
    }
}
