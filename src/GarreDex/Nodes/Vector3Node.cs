/*
 * Node holding a Vector3 that gets an input slot, an output slot or both, depending on its
 * variable mode. A new node is set to literal mode with a zero vector. A loaded node takes its
 * mode from the file entry and, when it has an output, its stored vector from the file's
 * Vector3List. Initialize creates only the slots that IsSetter and IsGetter allow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class Vector3Node : NodeBase, INodeBase
    {
        public static string NODE_GUID => "f17dddda-7c5f-4aac-8582-626a62900ab5";
        public static string NODE_CLASS_NAME => "Vector3";

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        /// <summary>
        /// Declares no inputs and one Vector3 output. The constructors here build their slots in
        /// Initialize instead of passing these lists to the base.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes;
        static List<NodeFactory.VarType> m_OutputTypes;

        Vector3Output m_Vector3Output;
        InputBase m_Vector3Input;

        static Vector3Node()
        {
            m_InputTypes = new List<NodeFactory.VarType>();

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Vector3,
            };
        }

        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        public Vector3Node(NodeTree nodeTree, Guid nodeInstanceGuid) :
            base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = VarMode.literal;
            Initialize(
               nodeInstanceGuid,
               Vector3.zero,
               Guid.NewGuid(), NodeTree.INVALID_GUID,
               Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public Vector3Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(nodeTree, nodeFileEntry.Identity)
        {
            // Assigned before the Initialize call, whose arguments and body branch on IsSetter and
            // IsGetter.
            VariableMode = nodeFileEntry.VarMode;

            Initialize(
                nodeFileEntry.Identity,
                IsGetter ? nodeFile.Vector3List[nodeFileEntry.Outputs[0].Identity] : Vector3.zero,
                IsSetter ? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID);

            GroupGuid = nodeFileEntry.GroupGuid;
        }

        private void Initialize(
            Guid nodeInstanceGuid, Vector3 vector3,
            Guid inputId, Guid inputRef,
            Guid outputId, Guid outputRef)
        {
            if (IsSetter)
            {
                m_Vector3Input = new InputBase(
                   NodeTree,
                   nodeInstanceGuid,
                   inputId,
                   "Vector3",
                   NodeFactory.VarType.Vector3,
                   SYMBOL_CIRCLE_FILLED);
                m_Vector3Input.OutputReference = inputRef;
                Inputs.Add(m_Vector3Input);
            }

            if (IsGetter)
            {
                m_Vector3Output = new Vector3Output(
                 NodeTree,
                 nodeInstanceGuid,
                 outputId);
                // A new node passes Vector3.zero here, so its output starts at (0, 0, 0).
                m_Vector3Output.Vector3Value = vector3;
                m_Vector3Output.InputReference = outputRef;
                Outputs.Add(m_Vector3Output);
            }
        }
    }
}
