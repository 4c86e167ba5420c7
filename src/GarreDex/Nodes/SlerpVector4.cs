/*
 * Spherically interpolates between two rotations stored as Vector4 values and returns the result
 * as a Vector4. Each vector's x, y, z and w become the matching quaternion components. The t input
 * is clamped to the range 0 to 1, and Unity's Quaternion.Slerp does the blend. The work happens in
 * Calc, which MakeIO registers as the output's value function, so it runs each time the output is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using UnityEngine;

using Math = System.Math;

namespace GarreDex.Nodes
{
    public class SlerpVector4 : NodeBase, INodeBase
    {
        //--------------------------------------------
        // Static Members

        public static string NODE_GUID { get => "86794180-418e-4dca-b9c4-87299433c505"; }
        public static string NODE_CLASS_NAME { get => "Slerp(R1,R2,t)"; }
        public override Guid NodeClassGuid { get => Guid.Parse(NODE_GUID); }
        public override string NodeClassName { get => NODE_CLASS_NAME; }


        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        static SlerpVector4()
        {
            List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();
            inputTypes.Add(NodeFactory.VarType.Vector4);

            inputTypes.Add(NodeFactory.VarType.Vector4);

            inputTypes.Add(NodeFactory.VarType.Float);

            m_InputTypes = inputTypes;

            List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();

            outputTypes.Add(NodeFactory.VarType.Vector4);

            m_OutputTypes = outputTypes;
        }

        //--------------------------------------------

        InputBase m_AVector4;
        InputBase m_BVector4;
        InputBase m_Scalar;

        Vector4Output m_ScaledOutput;

        public SlerpVector4(NodeTree nodeTree, Guid nodeInstanceGuid) : base
            (
                nodeTree,
                nodeInstanceGuid,
                null,
                m_InputTypes,
                m_OutputTypes,
                NodeBase.VarMode.notAVariable
            )
        {
        }

        public SlerpVector4(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base
        (
            nodeTree,
            nodeFileEntry.Identity,
            nodeFileEntry,
            m_InputTypes,
            m_OutputTypes,
            NodeBase.VarMode.notAVariable
        )
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_AVector4 = Inputs[0];
            m_AVector4.DisplayName = "a";

            m_BVector4 = Inputs[1];
            m_BVector4.DisplayName = "b";

            m_Scalar = Inputs[2];
            m_Scalar.DisplayName = "t";

            // Relies on the base creating a Vector4Output for the Vector4 output slot.
            m_ScaledOutput = Outputs[0] as Vector4Output;
            m_ScaledOutput.DisplayName = "result";
            m_ScaledOutput.SetGetValueFunc(Calc);
        }

        private Vector4 Calc()
        {
            var aInput = m_AVector4.GetVector4();
            var bInput = m_BVector4.GetVector4();

            // Components map one to one, w included, so a Vector4 of (0,0,0,1) is the identity
            // rotation.
            var aQuat = new Quaternion(aInput.x, aInput.y, aInput.z, aInput.w);
            var bQuat = new Quaternion(bInput.x, bInput.y, bInput.z, bInput.w);

            // Clamping keeps t in range: 1.5 becomes 1.0 and -0.2 becomes 0.0.
            var scalar = Math.Clamp(m_Scalar.GetFloat(), 0.0f, 1.0f);

            // A t near 0 leans the result toward a, and a t near 1 leans it toward b; 0.5 gives a
            // rotation between the two.
            var result = Quaternion.Slerp(aQuat, bQuat, scalar);
            // Converted back field by field, so the output keeps the same x, y, z, w layout as the
            // inputs.
            var resultVector = new Vector4(result.x, result.y, result.z, result.w);

            return resultVector;
        }
    }
}
