/*
 * Provides a node that holds a constant 2D vector and, depending on its variable mode, exposes it
 * as an output, accepts one as an input, or both. A new node starts in literal mode with the zero
 * vector, fresh slot ids and no connections. A loaded node takes its mode, value, slot ids and
 * connections from the saved entry. Both constructors set the mode first and then call Initialize,
 * which builds only the slots that mode calls for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    /// <summary>
    /// Constant 2D vector node; VariableMode decides whether it gets an input slot, an output slot,
    /// or both.
    /// </summary>
    public class Vector2Node : NodeBase, INodeBase
    {
        public static string NODE_GUID => "cb17a9aa-4a0a-45ff-8682-ebcbe2ea71f9";
        public static string NODE_CLASS_NAME => "Vector2";

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        /// <summary>
        /// These static lists give no inputs and one Vector2 output; the slots an instance actually
        /// gets are built by Initialize.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes;
        static List<NodeFactory.VarType> m_OutputTypes;

        Vector2Output m_Vector2Output;
        InputBase m_Vector2Input;

        static Vector2Node()
        {
            m_InputTypes = new List<NodeFactory.VarType>();

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Vector2,
            };
        }

        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        public Vector2Node(NodeTree nodeTree, Guid nodeInstanceGuid) :
            base(nodeTree, nodeInstanceGuid)
        {
            // Set before Initialize, since Initialize reads IsSetter and IsGetter.
            VariableMode = VarMode.literal;
            Initialize(
                nodeInstanceGuid,
                Vector2.zero,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public Vector2Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity)
        {
            // Read from the file before Initialize for the same reason; the slots created depend
            // on it.
            VariableMode = nodeFileEntry.VarMode;

            Initialize(
                nodeFileEntry.Identity,
                IsGetter ? nodeFile.Vector2List[nodeFileEntry.Outputs[0].Identity] : Vector2.zero,
                IsSetter ? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID);

            // Group membership is restored only on load; a new node keeps the base default.
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// Ids are preserved on load so that existing connections, held as references to other slot
        /// ids, still match.
        /// </summary>
        private void Initialize(
            Guid nodeInstanceGuid, Vector2 vector2,
            Guid inputId, Guid inputRef,
            Guid outputId, Guid outputRef)
        {
            if (IsSetter)
            {
                m_Vector2Input = new InputBase(
                    NodeTree,
                    nodeInstanceGuid,
                    inputId,
                    "Vector2",
                    NodeFactory.VarType.Vector2,
                    SYMBOL_CIRCLE_FILLED);
                // Holds the connected slot's id; INVALID_GUID means the slot is unconnected.
                m_Vector2Input.OutputReference = inputRef;
                Inputs.Add(m_Vector2Input);
            }

            if (IsGetter)
            {
                // No getter is passed, so the constant is kept in Vector2Value, which is set next.
                m_Vector2Output = new Vector2Output(
                NodeTree,
                nodeInstanceGuid,
                outputId, null);
                m_Vector2Output.Vector2Value = vector2;
                m_Vector2Output.InputReference = outputRef;
                Outputs.Add(m_Vector2Output);
            }
        }
    }
}
