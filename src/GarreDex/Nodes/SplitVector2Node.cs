/*
 * Breaks a Vector2 input into two float outputs, x and y. MakeIO binds the single input and gives
 * each output its own value function, so nothing is computed until an output is read. Each read
 * calls GetVector2 on the input again rather than sharing one fetched value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using UnityEngine;

namespace GarreDex.Nodes
{
    public class SplitVector2Node : NodeBase, INodeBase
    {
        //--------------------------------------------
        // Static Members

        public static string NODE_GUID { get => "6d1b82af-7d66-4d2b-88a9-11b2077d4778"; }
        public static string NODE_CLASS_NAME { get => "Split (x,y)"; }
        public override Guid NodeClassGuid { get => Guid.Parse(NODE_GUID); }
        public override string NodeClassName { get => NODE_CLASS_NAME; }


        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        /// <summary>
        /// Declares one Vector2 input and two Float outputs; output positions 0 and 1 are the x and
        /// y slots bound in MakeIO.
        /// </summary>
        static SplitVector2Node()
        {
            List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();
            inputTypes.Add(NodeFactory.VarType.Vector2);

            m_InputTypes = inputTypes;

            List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();
            outputTypes.Add(NodeFactory.VarType.Float);
            outputTypes.Add(NodeFactory.VarType.Float);

            m_OutputTypes = outputTypes;
        }

        //--------------------------------------------

        InputBase m_ValueInput;

        FloatOutput m_XValueOutput;
        FloatOutput m_YValueOutput;

        public SplitVector2Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base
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

        public SplitVector2Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base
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
            // The name is only a display label; the input index is what ties this field to the
            // Vector2 slot.
            m_ValueInput = Inputs[0];
            m_ValueInput.DisplayName = "value";

            // The cast assumes the base built a FloatOutput for each Float slot; any other output
            // type would make it null.
            m_XValueOutput = Outputs[0] as FloatOutput;
            m_XValueOutput.DisplayName = "x";
            m_XValueOutput.SetGetValueFunc(GetXCoordinate);

            m_YValueOutput = Outputs[1] as FloatOutput;
            m_YValueOutput.DisplayName = "y";
            m_YValueOutput.SetGetValueFunc(GetYCoordinate);
        }

        /// <summary>
        /// Value function for output 0: a connected input holding (3, 4) makes this return 3.
        /// </summary>
        private float GetXCoordinate()
        {
            return m_ValueInput.GetVector2().x;
        }

        /// <summary>
        /// Uses the same lookup as GetXCoordinate but takes y, so (3, 4) gives 4.
        /// </summary>
        private float GetYCoordinate()
        {
            return m_ValueInput.GetVector2().y;
        }
    }
}
