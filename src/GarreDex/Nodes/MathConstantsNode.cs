/*
 * Supplies one float output whose value is one of five fixed constants chosen from a dropdown.
 * Either constructor builds the NodeOperationDropdown with the selected name, defaulting to Pi.
 * MakeIO then names the output and binds Get as its value function, so the constant comes from
 * whatever Operation the dropdown holds when Get is called.
 */
using System.Collections.Generic;

namespace GarreDex.Nodes
{
    using IO;
    using System;
    using FileIO;
    using UnityEngine;
    using Utils;
    using static NodeFactory;

    public class MathConstantsNode : NodeBase
    {
        public static string NODE_GUID => "07ad7f2e-a0f3-4117-a5ff-e4848e8e7fb0";
        public static string NODE_CLASS_NAME => "Constants";
        /// <summary>
        /// NODE_GUID is parsed into a Guid on every read; the result is not cached.
        /// </summary>
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // List of all possible input types for the node
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            // No inputs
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
        private IO.FloatOutput m_ResultOutput = null;
        private NodeOperationDropdown m_OperationHandler = null;  // Drop down box.
        /// <summary>
        /// Each entry must equal a case label in Get exactly; a name with no matching case reads as
        /// 0.
        /// </summary>
        private static List<string> m_OperationList = new List<string>()    // List of operations for the dropdown.
        {
            "Pi",
            "e",
            "Phi (Golden Ratio)",
            "g (Gravitational Acceleration)",
            "c (Speed of Light)"
        };

        public MathConstantsNode(NodeTree nodeTree, Guid nodeInstanceGuid) :
            base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // Create the drop down box
            m_OperationHandler = new NodeOperationDropdown("Pi", null, null, m_OperationList);
        }

        public MathConstantsNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
            // A saved entry with no extra string falls back to Pi; otherwise the stored operation
            // name is looked up by its id in the file's string list.
            string operationValue = nodeFileEntry.ExtraDataStringId == NodeTree.INVALID_GUID ? "Pi" : nodeFile.StringList[nodeFileEntry.ExtraDataStringId];
            m_OperationHandler = new NodeOperationDropdown(operationValue, null, null, m_OperationList);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {

            // Outputs[0] is the single Float output declared in m_OutputTypes.
            m_ResultOutput = Outputs[0] as IO.FloatOutput;
            m_ResultOutput.DisplayName = "value";
            m_ResultOutput.SetGetValueFunc(Get);
        }

        private float Get()
        {
            switch (m_OperationHandler.Operation)
            {
                case "Pi":
                    return (float)Math.PI;
                case "e":
                    return (float)Math.E;
                case "Phi (Golden Ratio)":
                    return 1.618034f;
                case "g (Gravitational Acceleration)":
                    return 9.81f;
                case "c (Speed of Light)":
                    // Stored as a float, this becomes 299792448, the nearest value a float can
                    // hold.
                    return 299792458f;
            }

            // Reached for any operation name that matches none of the cases, such as a saved name
            // that is not in m_OperationList.
            return 0f;
        }
    }
}
