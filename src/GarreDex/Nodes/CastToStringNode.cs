/*
 * Exposes a single input's value as a string result, using the input's GetString for the
 * conversion. The static lists declare one String input and one String output for the base
 * constructor, which also gets notAVariable mode and the file entry when loading. MakeIO takes the
 * slots at index 0, labels them and binds the output's value function to GetString, so the node
 * itself holds no text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GarreDex.Nodes.IO;
using GarreDex.Nodes.FileIO;

namespace GarreDex.Nodes
{
    public class CastToStringNode: NodeBase, INodeBase
    {
        public static string NODE_GUID
        {
            get
            {
                return "74bd4211-6168-4ff1-966c-5fbebb7258b5";
            }
        }

        public static string NODE_CLASS_NAME
        {
            get
            {
                return "Cast to String";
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
        /// Static and shared. InputTypes and OutputTypes hand out these same instances, so
        /// modifying them changes the declaration for every Cast to String node.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
			(NodeFactory.VarType.String)
        };

        static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            (NodeFactory.VarType.String)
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
        StringOutput m_ResultOutput;

        public CastToStringNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        public CastToStringNode(NodeTree nodeTree, Nodes.FileIO.NodeFile nodeFile, Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        /// <summary>
        /// Both collections are indexed directly, so they must already contain the slots built from
        /// the declared types.
        /// </summary>
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
			m_InputValue = Inputs[0];
			// Unlike the other cast nodes, which list only String here, this one lists the numeric
			// and vector types.
			m_InputValue.CompatibleTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.Int, NodeFactory.VarType.Float, NodeFactory.VarType.Vector2, NodeFactory.VarType.Vector3, NodeFactory.VarType.Vector4 };
			m_InputValue.DisplayName = "input";

			// The as-cast is null unless slot 0 is a StringOutput, and the following lines rely on
			// it.
			m_ResultOutput = Outputs[0] as StringOutput;
			m_ResultOutput.DisplayName = "result";
			m_ResultOutput.SetGetValueFunc(m_InputValue.GetString);
		}

    }

}
