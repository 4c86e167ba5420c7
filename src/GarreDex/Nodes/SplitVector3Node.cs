/*
 * Exposes the x, y and z components of a Vector3 input as three separate float outputs. MakeIO
 * wires each output to its own getter. Each getter fetches the whole vector from the input when
 * its output is read and keeps one component, so reading all three outputs fetches the vector
 * three times.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using UnityEngine;

namespace GarreDex.Nodes
{
    public class SplitVector3Node : NodeBase, INodeBase
    {
        //--------------------------------------------
        // Static Members

        public static string NODE_GUID { get => "56d796ac-1854-4cf2-9d1a-dac575edf657"; }
        public static string NODE_CLASS_NAME { get => "Split (x,y,z)"; }
        public override Guid NodeClassGuid { get => Guid.Parse(NODE_GUID); }
        public override string NodeClassName { get => NODE_CLASS_NAME; }


        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        /// <summary>
        /// Output order here fixes which Float slot carries which axis: 0 is x, 1 is y and 2 is z.
        /// </summary>
        static SplitVector3Node()
        {
            List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();
            inputTypes.Add(NodeFactory.VarType.Vector3);

            m_InputTypes = inputTypes;

            List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();
            outputTypes.Add(NodeFactory.VarType.Float);
            outputTypes.Add(NodeFactory.VarType.Float);
            outputTypes.Add(NodeFactory.VarType.Float);

            m_OutputTypes = outputTypes;
        }

        //--------------------------------------------

        InputBase m_ValueInput;

        FloatOutput m_XValueOutput;
        FloatOutput m_YValueOutput;
        FloatOutput m_ZValueOutput;

        public SplitVector3Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base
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

        public SplitVector3Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base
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
            // The single Vector3 input is index 0, the only entry in the input type list.
            m_ValueInput = Inputs[0];
            m_ValueInput.DisplayName = "value";

            // Outputs are taken by position and cast; the cast gives null if the base created any
            // type other than FloatOutput for these slots.
            m_XValueOutput = Outputs[0] as FloatOutput;
            m_XValueOutput.DisplayName = "x";
            m_XValueOutput.SetGetValueFunc(GetXCoordinate);

            m_YValueOutput = Outputs[1] as FloatOutput;
            m_YValueOutput.DisplayName = "y";
            m_YValueOutput.SetGetValueFunc(GetYCoordinate);

            m_ZValueOutput = Outputs[2] as FloatOutput;
            m_ZValueOutput.DisplayName = "z";
            m_ZValueOutput.SetGetValueFunc(GetZCoordinate);
        }

        /// <summary>
        /// For an input of (1, 2, 3) this returns 1.
        /// </summary>
        private float GetXCoordinate()
        {
            return m_ValueInput.GetVector3().x;
        }

        /// <summary>
        /// Returns the middle component, which is 2 for (1, 2, 3).
        /// </summary>
        private float GetYCoordinate()
        {
            return m_ValueInput.GetVector3().y;
        }

        /// <summary>
        /// Returns the last component, which is 3 for (1, 2, 3); no state is cached between this
        /// getter and the others.
        /// </summary>
        private float GetZCoordinate()
        {
            return m_ValueInput.GetVector3().z;
        }
    }
}
