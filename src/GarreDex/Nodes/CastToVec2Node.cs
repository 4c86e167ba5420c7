/*
 * Exposes a single input's value as a two-component vector result, with the conversion done by the
 * input's GetVector2. One Vector2 input and one Vector2 output are declared statically and passed
 * to the base constructor along with notAVariable mode. MakeIO labels the slots at index 0 and
 * gives the output the input's GetVector2 as its value function, so the result is read through the
 * input rather than stored here.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GarreDex.Nodes.IO;
using GarreDex.Nodes.FileIO;

namespace GarreDex.Nodes
{
    public class CastToVec2Node: NodeBase, INodeBase
    {
        public static string NODE_GUID
        {
            get
            {
                return "c2db05c9-f222-4f86-8f8a-51e7a5bbfc0b";
            }
        }

        public static string NODE_CLASS_NAME
        {
            get
            {
                return "Cast to (x,y)";
            }
        }

        public override Guid NodeClassGuid
        {
            get
            {
                return Guid.Parse(NODE_GUID);
            }
        }

        public override string NodeClassName
        {
            get
            {
                return NODE_CLASS_NAME;
            }
        }

        /// <summary>
        /// Shared by all instances and exposed unchanged through InputTypes and OutputTypes, so
        /// edits there affect every Cast to (x,y) node.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
			(NodeFactory.VarType.Vector2)
        };

        static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            (NodeFactory.VarType.Vector2)
        };

        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        InputBase m_InputValue;
        Vector2Output m_ResultOutput;

        public CastToVec2Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        public CastToVec2Node(NodeTree nodeTree, Nodes.FileIO.NodeFile nodeFile, Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        /// <summary>
        /// Assumes the base has already created the input and output at index 0, since neither
        /// collection is checked before indexing.
        /// </summary>
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
			m_InputValue = Inputs[0];
			m_InputValue.CompatibleTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.String };
			m_InputValue.DisplayName = "input";

			// Null unless slot 0 is a Vector2Output, which the next two lines require.
			m_ResultOutput = Outputs[0] as Vector2Output;
			m_ResultOutput.DisplayName = "result";
			m_ResultOutput.SetGetValueFunc(m_InputValue.GetVector2);
		}

    }

}
