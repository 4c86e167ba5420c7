/*
 * Joins two text inputs into one string output, computed whenever the output is read. The node has
 * no flow connectors and takes no action of its own. MakeIO names the two inputs, lets them accept
 * several non-string types, and registers Combine as the result's value function.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using UnityEngine;

namespace GarreDex.Nodes
{
    public class CombineTextNode : NodeBase, INodeBase
    {
        //--------------------------------------------
        // Static Members

        public static string NODE_GUID { get => "b744448c-bab8-464f-8f9f-d90ee74fc366"; }
        public static string NODE_CLASS_NAME { get => "Combine Text"; }
        public override Guid NodeClassGuid { get => Guid.Parse(NODE_GUID); }
        public override string NodeClassName { get => NODE_CLASS_NAME; }


        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        /// <summary>
        /// Declares two String inputs and one String output; these positions are the indices MakeIO
        /// reads.
        /// </summary>
        static CombineTextNode()
        {
            List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();
            inputTypes.Add(NodeFactory.VarType.String);

            inputTypes.Add(NodeFactory.VarType.String);

            m_InputTypes = inputTypes;

            List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();
            outputTypes.Add(NodeFactory.VarType.String);

            m_OutputTypes = outputTypes;
        }

        //--------------------------------------------

        private InputBase m_Part1Input;
        private InputBase m_Part2Input;

        private StringOutput m_Result;

        /// <summary>
        /// Types that may be connected to the inputs in addition to String. Both inputs of every
        /// instance are given this same static list.
        /// </summary>
        private static List<NodeFactory.VarType> m_CompatibleTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.GameObject,
            NodeFactory.VarType.Float,
            NodeFactory.VarType.Bool,
            NodeFactory.VarType.Int,
            NodeFactory.VarType.Vector2,
            NodeFactory.VarType.Vector3,
            NodeFactory.VarType.Vector4
        };

        public CombineTextNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base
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

        public CombineTextNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base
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
            m_Part1Input = Inputs[0];
            m_Part1Input.DisplayName = "part 1";
            m_Part1Input.CompatibleTypes = m_CompatibleTypes;

            m_Part2Input = Inputs[1];
            m_Part2Input.DisplayName = "part 2";
            m_Part2Input.CompatibleTypes = m_CompatibleTypes;

            // Relies on the base creating a StringOutput for the String slot declared above;
            // otherwise the cast yields null.
            m_Result = Outputs[0] as StringOutput;
            m_Result.DisplayName = "result";
            m_Result.SetGetValueFunc(Combine);
        }

        /// <summary>
        /// Concatenates part 1 then part 2 with no separator, so "Hello" and "World" give
        /// "HelloWorld". In C# a null operand of string + counts as empty, so a null from either
        /// GetString yields just the other part.
        /// </summary>
        private string Combine()
        {
            return m_Part1Input.GetString() + m_Part2Input.GetString();
        }
    }
}
