/*
 * Applies one single-argument function to a float input and exposes the result as a float output;
 * the function is picked by name from a dropdown. The constructors set the dropdown's operation,
 * defaulting to degree sine. MakeIO wires the input and output and hands Calc to the output as its
 * value function. Calc reads x, matches the operation string against its case labels, and falls
 * back to 0 when nothing matches or a case throws.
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

    public class MathFunction1Node : NodeBase
    {
        public static string NODE_GUID => "af2d9796-e005-485d-b410-06c7db434f09";
        public static string NODE_CLASS_NAME => "f(x)";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // List of all possible input types for the node
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            VarType.Float
        };

        // Accessor for inputTypes
        public static List<VarType> InputTypes => m_InputTypes;

        // List of all possible output types for the node
        private static List<VarType> m_OutputTypes = new List<VarType>()
        {
            VarType.Float
        };

        // Accessor for outputTypes
        public static List<VarType> OutputTypes => m_OutputTypes;

        // Inputs
        private IO.InputBase m_AInput = null;
        private IO.FloatOutput m_FloatOutput = null;
        private NodeOperationDropdown m_OperationHandler = null;  // Drop down box.
        /// <summary>
        /// The names fall into groups: radian trig, degree trig, unit conversions, then logs,
        /// scaling by pi and absolute value. Each must equal a case label in Calc.
        /// </summary>
        private static List<string> m_OperationList = new List<string>()    // List of operations for the dropdown.
        {
            "rad sin",
            "rad cos",
            "rad tan",
            "rad asin",
            "rad acos",
            "rad atan",
            "deg sin",
            "deg cos",
            "deg tan",
            "deg asin",
            "deg acos",
            "deg atan",
            "deg to rad",
            "rad to deg",
            "log10",
            "ln",
            "* PI",
            "Abs"
        };

        public MathFunction1Node(NodeTree nodeTree, Guid nodeInstanceGuid) :
            base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // Create the drop down box
            m_OperationHandler = new NodeOperationDropdown( "deg sin", null, "x", m_OperationList);
        }

        public MathFunction1Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // Same fallback rule as the new-node constructor: with no stored string the operation
            // is deg sin.
            string operationValue = nodeFileEntry.ExtraDataStringId == NodeTree.INVALID_GUID ? "deg sin" : nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            m_OperationHandler = new NodeOperationDropdown(operationValue, null, "x", m_OperationList);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {

            m_AInput = Inputs[0];
            m_AInput.DisplayName = "x";
            m_FloatOutput = Outputs[0] as IO.FloatOutput;
            m_FloatOutput.DisplayName = "result";
            m_FloatOutput.SetGetValueFunc(Calc);
        }

        private float Calc()
        {
            // The input is read before the try block, so an exception from GetFloat is not caught
            // here.
            float a = m_AInput.GetFloat();
            try
            {
                switch (m_OperationHandler.Operation)
                {
                    case "rad sin":
                        return Mathf.Sin(a);
                    case "rad cos":
                        return Mathf.Cos(a);
                    case "rad tan":
                        return Mathf.Tan(a);
                    case "rad asin":
                        // Input outside -1..1 gives NaN rather than an exception, so the catch
                        // does not turn it into 0.
                        return Mathf.Asin(a);
                    case "rad acos":
                        return Mathf.Acos(a);
                    case "rad atan":
                        return Mathf.Atan(a);

                    case "deg sin":
                        // The degree variants convert x to radians first: x = 30 gives 30 *
                        // 0.0174533 = 0.5236, and the sine of that is 0.5.
                        return Mathf.Sin(Mathf.Deg2Rad * a);
                    case "deg cos":
                        return Mathf.Cos(Mathf.Deg2Rad * a);
                    case "deg tan":
                        return Mathf.Tan(Mathf.Deg2Rad * a);
                    case "deg asin":
                        // The inverse variants convert the radian result back: x = 0.5 gives asin
                        // 0.5236, and 0.5236 * 57.29578 is 30 degrees.
                        return Mathf.Rad2Deg * Mathf.Asin(a);
                    case "deg acos":
                        return Mathf.Rad2Deg * Mathf.Acos(a);
                    case "deg atan":
                        return Mathf.Rad2Deg * Mathf.Atan(a);

                    case "deg to rad":
                        return Mathf.Deg2Rad * a;
                    case "rad to deg":
                        return Mathf.Rad2Deg * a;


                    case "log10":
                        // Zero gives negative infinity and negative x gives NaN; neither case
                        // throws.
                        return Mathf.Log10(a);
                    case "ln":
                        return Mathf.Log(a);
                    case "* PI":
                        // Scales x by pi; for example, 2 gives 6.2831855.
                        return Mathf.PI * a;
                    case "Abs":
                        return Mathf.Abs(a);
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and execution then falls through to return 0.
                Debug.LogError(e.Message);
            }

            // Also reached when the operation name matches no case.
            return 0f;
        }
    }
}
