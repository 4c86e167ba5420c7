/*
 * Builds a Vector3 output from three scalar inputs. MakeIO labels the inputs x, y and z and binds
 * CreateVector as the output's value function. It also assigns a list of seven accepted types to
 * each input's CompatibleTypes. CreateVector reads each input as a float whenever it runs.
 */
namespace GarreDex.Nodes
{
    using IO;
    using System;
    using FileIO;
    using UnityEngine;
    using System.Collections.Generic;
    using static NodeFactory;

    public class MergeVector3Node : NodeBase
    {
        public static string NODE_GUID => "be11f862-bfa3-4c85-9863-714cabb71a19";
        public static string NODE_CLASS_NAME => "Merge (x,y,z)";
        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        // List of all possible input types for the node
        private static List<VarType> m_InputTypes = new List<VarType>()
        {
            VarType.Float,
            VarType.Float,
            VarType.Float,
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
        private IO.InputBase m_XValueInput = null;
        private IO.InputBase m_YValueInput = null;
        private IO.InputBase m_ZValueInput = null;
        private IO.Vector3Output m_Result = null;
        
        /// <summary>
        /// The node has no dropdown or stored extra data, so both constructors just forward to the
        /// base.
        /// </summary>
        public MergeVector3Node(NodeTree nodeTree, Guid nodeInstanceGuid) : 
            base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
        }

        public MergeVector3Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // The input index decides the component: 0 is x, 1 is y and 2 is z.
            m_XValueInput = Inputs[0];
            m_XValueInput.DisplayName = "x";
            m_YValueInput = Inputs[1];
            m_YValueInput.DisplayName = "y";
            m_ZValueInput = Inputs[2];
            m_ZValueInput.DisplayName = "z";
            // Cast with as to the Vector3 output declared in m_OutputTypes.
            m_Result = Outputs[0] as IO.Vector3Output;
            m_Result.DisplayName = "result";
            m_Result.SetGetValueFunc(CreateVector);

            // The list holds String, Float, Bool, Int and the three vector types, although
            // m_InputTypes declares each input as Float.
            List<VarType> v = new List<VarType>
        {
            VarType.String, VarType.Float, VarType.Bool, VarType.Int, VarType.Vector2, VarType.Vector3, VarType.Vector4
        };

            // One list object is passed to all three inputs.
            m_XValueInput.CompatibleTypes = v;
            m_YValueInput.CompatibleTypes = v;
            m_ZValueInput.CompatibleTypes = v;
        }

        private Vector3 CreateVector()
        {
            // With inputs 1, 2 and 3, the output is (1, 2, 3).
            return new Vector3(m_XValueInput.GetFloat(), m_YValueInput.GetFloat(), m_ZValueInput.GetFloat());
        }
    }
}
