/*
 * Computes the angle between two 2D vectors as a float output, in degrees or radians and signed or
 * unsigned, as chosen by a dropdown. The static constructor fills the shared type lists that both
 * constructors pass to the base class. Each constructor then creates the dropdown, starting at
 * "Degree unsigned" or at the saved operation string. MakeIO binds Calc as the value function of
 * the result output.
 */
using System; 
using System.Collections.Generic; 

using UnityEngine;

using GarreDex.Nodes.FileIO; 

using GarreDex.Nodes.IO; 
using GarreDex.Nodes.Utils; 

namespace GarreDex.Nodes
{
    public class AngleV2Node : NodeBase, INodeBase
    {
        public static string NODE_GUID { get => "cc7772fa-da02-4033-90fe-56866a1a3d58"; }
        public static string NODE_CLASS_NAME { get => "Angle (x,y)"; }

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // statics
        private static List<NodeFactory.VarType> m_InputTypes;//arguments after input identifier
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        #region
        private InputBase m_AVector;
        private InputBase m_BVector;
        private FloatOutput m_ResultOutput;
        private NodeOperationDropdown m_OperationHandler;
        /// <summary>
        /// These are the exact strings Calc switches on, so renaming an entry without changing its
        /// case label makes that choice fall through to the default and return 0.
        /// </summary>
        private static List<string> m_OperationList = new List<string> { "Degree signed", "Degree unsigned", "Radian signed", "Radian unsigned"};


        #endregion

        /// <summary>
        /// A static constructor runs before any instance is created, so both lists are set before
        /// the instance constructors pass them to the base class; the order (two Vector2 in, one
        /// Float out) fixes the indices used in MakeIO.
        /// </summary>
        static AngleV2Node()
        {
            List<NodeFactory.VarType> inputVars = new List<NodeFactory.VarType>();
            inputVars.Add(NodeFactory.VarType.Vector2);
            inputVars.Add(NodeFactory.VarType.Vector2);
            m_InputTypes = inputVars;
            List<NodeFactory.VarType> outputVars = new List<NodeFactory.VarType>();
            outputVars.Add(NodeFactory.VarType.Float);
            m_OutputTypes = outputVars;
        }

        public AngleV2Node(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            m_OperationHandler = new NodeOperationDropdown("Degree unsigned", null, null, m_OperationList);
        }

        public AngleV2Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
            // A saved node keeps its chosen operation as a string in the file's string table;
            // without a saved id it falls back to the same default as a new node.
            string operationListData = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "Degree unsigned";
            m_OperationHandler = new NodeOperationDropdown(operationListData, null, null, m_OperationList);

        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // Inputs[0] and Inputs[1] correspond to the two Vector2 entries of the input type
            // list, and the FloatOutput cast below relies on the single Float output type.
            m_AVector = Inputs[0];
            m_AVector.DisplayName = "a";
            m_BVector = Inputs[1];
            m_BVector.DisplayName = "b";

            m_ResultOutput = (FloatOutput)Outputs[0];
            m_ResultOutput.DisplayName = "result";
            m_ResultOutput.SetGetValueFunc(Calc);
        }

        float Calc()
        {
            switch (m_OperationHandler.Operation)
            {
                case "Degree signed":
                    // SignedAngle ranges from -180 to 180 degrees and Angle from 0 to 180; for a =
                    // (1,0) and b = (0,-1) the signed case returns -90 and the unsigned case 90.
                    return Vector2.SignedAngle(m_AVector.GetVector2(), m_BVector.GetVector2());
                case "Degree unsigned":
                    return Vector2.Angle(m_AVector.GetVector2(), m_BVector.GetVector2());
                case "Radian signed":
                    // Multiplying degrees by PI / 180 gives radians, so a 90 degree angle becomes
                    // about 1.5708.
                    return Vector2.SignedAngle(m_AVector.GetVector2(), m_BVector.GetVector2()) * Mathf.PI / 180; 
                case "Radian unsigned":
                    return Vector2.Angle(m_AVector.GetVector2(), m_BVector.GetVector2()) * Mathf.PI / 180;
                default:
                    return 0; 
            }
        }
    }

}
