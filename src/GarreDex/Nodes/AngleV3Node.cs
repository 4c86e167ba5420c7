/*
 * Graph node that yields the unsigned angle between two 3D vector inputs as a float. The static
 * constructor builds the shared type lists (two Vector3 inputs, one Float output) that both
 * constructors pass to the base class. A new node starts in "Degree unsigned" mode, and a loaded
 * node restores its saved mode name from the file's string list. MakeIO picks up the inputs and
 * output by index and registers Calc as the output's value function. Calc then applies whatever
 * mode the dropdown holds at the moment the output is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GarreDex.Nodes.FileIO;

using GarreDex.Nodes.IO;
using GarreDex.Nodes.Utils;

namespace GarreDex.Nodes
{
    /// <summary>
    /// Graph node giving the unsigned angle between two 3D vectors in degrees or radians.
    /// </summary>
    public class AngleV3Node : NodeBase, INodeBase
    {
        public static string NODE_GUID { get => "2649127e-4e40-475f-8110-9abc1bf5dd3a"; }
        public static string NODE_CLASS_NAME { get => "Angle (x,y,z)"; }

        /// <summary>
        /// Guid.Parse runs on every access, so NODE_GUID must stay a well-formed GUID string or
        /// this getter throws.
        /// </summary>
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // statics
        private static List<NodeFactory.VarType> m_InputTypes;//arguments after input identifier
        /// <summary>
        /// These lists are shared by every instance and are exposed without copying.
        /// </summary>
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        #region
        private InputBase m_AVector;
        private InputBase m_BVector;
        private FloatOutput m_ResultOutput;
        private NodeOperationDropdown m_OperationHandler;
        /// <summary>
        /// Only unsigned modes exist here, since a 3D angle has no sign without a reference axis.
        /// </summary>
        private static List<string> m_OperationList = new List<string> { "Degree unsigned", "Radian unsigned" };

        #endregion

        /// <summary>
        /// This runs before the first instance is built, so the type lists are already set when a
        /// constructor hands them to the base class.
        /// </summary>
        static AngleV3Node()
        {
            List<NodeFactory.VarType> inputVars = new List<NodeFactory.VarType>();
            inputVars.Add(NodeFactory.VarType.Vector3);
            inputVars.Add(NodeFactory.VarType.Vector3);
            m_InputTypes = inputVars;
            List<NodeFactory.VarType> outputVars = new List<NodeFactory.VarType>();
            outputVars.Add(NodeFactory.VarType.Float);
            m_OutputTypes = outputVars;
        }

        public AngleV3Node(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // A fresh node always opens in degree mode.
            m_OperationHandler = new NodeOperationDropdown("Degree unsigned", null, null, m_OperationList);
        }

        public AngleV3Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // Falls back to "Degree unsigned" when no operation was saved.
            string operationListData = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "Degree unsigned";
            m_OperationHandler = new NodeOperationDropdown(operationListData, null, null, m_OperationList);

        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // Index 0 is a and index 1 is b, matching the order the static constructor adds them.
            m_AVector = Inputs[0];
            m_AVector.DisplayName = "a";
            m_BVector = Inputs[1];
            m_BVector.DisplayName = "b";

            // The cast holds only while the single output stays declared as Float.
            m_ResultOutput = (FloatOutput)Outputs[0];
            m_ResultOutput.DisplayName = "result";
            m_ResultOutput.SetGetValueFunc(Calc);
        }

        float Calc()
        {
            // The mode is read on each evaluation, so a dropdown change affects the next read
            // without rebuilding the node.
            switch (m_OperationHandler.Operation)
            {
                // For example, a = (1,0,0) and b = (0,1,0) give 90, or about 1.5708 in radian
                // mode.
                case "Degree unsigned":
                    // Result lies in 0..180 degrees.
                    return Vector3.Angle(m_AVector.GetVector3(), m_BVector.GetVector3());
                case "Radian unsigned":
                    // Degrees converted to radians; 180 becomes PI, about 3.1416.
                    return Vector3.Angle(m_AVector.GetVector3(), m_BVector.GetVector3()) * Mathf.PI / 180;
                default:
                    // Any unrecognised operation name yields 0.
                    return 0;
            }
        }
    }

}
