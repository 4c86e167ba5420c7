/*
 * Builds a Vector2 output from two separate scalar inputs. MakeIO labels the inputs x and y and
 * passes each one to SetInputCompatibleTypes with VarType.String. It also binds CreateVector as
 * the output's value function, which reads both inputs as floats each time it runs.
 */
namespace GarreDex.Nodes
{
    using IO;
    using System;
    using FileIO;
    using UnityEngine;
    using System.Collections.Generic;
    using static NodeFactory;

    public class MergeVector2Node : NodeBase
    {
        public static string NODE_GUID => "621cd183-948f-4165-85cc-dad435ed4e91";
        public static string NODE_CLASS_NAME => "Merge (x,y)";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // List of all possible input types for the node
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            VarType.Float,
            VarType.Float,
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
        private IO.InputBase m_XValueInput = null;
        private IO.InputBase m_YValueInput = null;
        private IO.Vector2Output m_Result = null;
        
        /// <summary>
        /// The node has no dropdown or extra data, so both constructors only forward to the base.
        /// </summary>
        public MergeVector2Node(NodeTree nodeTree, Guid nodeInstanceGuid) : 
            base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
        }

        public MergeVector2Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // Inputs[0] feeds the x component and Inputs[1] feeds the y component.
            m_XValueInput = Inputs[0];
            m_XValueInput.DisplayName = "x";
            m_YValueInput = Inputs[1];
            m_YValueInput.DisplayName = "y";
            m_Result = Outputs[0] as IO.Vector2Output;
            m_Result.DisplayName = "result";
            m_Result.SetGetValueFunc(CreateVector);

            // String is passed here while m_InputTypes declares Float, so the other types x and y
            // accept are set through this call. MergeVector3Node assigns its list directly
            // instead.
            SetInputCompatibleTypes(m_XValueInput, VarType.String);
            SetInputCompatibleTypes(m_YValueInput, VarType.String);
        }

        private Vector2 CreateVector()
        {
            // With x = 1.5 and y = -2, the output is (1.5, -2).
            return new Vector2(m_XValueInput.GetFloat(), m_YValueInput.GetFloat());
        }
    }
}
