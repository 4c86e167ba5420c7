/*
 * Exposes a single input's value as a bool result, leaving the conversion to the input's GetBool.
 * The static type lists declare one Bool input and one Bool output, and the base constructor
 * receives them along with the optional file entry and notAVariable mode. MakeIO then takes the
 * slots at index 0, labels them and binds the output's value getter to the input, so the node
 * stores no value of its own.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GarreDex.Nodes.IO;
using GarreDex.Nodes.FileIO;

namespace GarreDex.Nodes
{
    public class CastToBoolNode: NodeBase, INodeBase
    {
        public static string NODE_GUID
        {
            get
            {
                return "5a272d93-a597-4eac-938d-01c44254e2f5";
            }
        }

        public static string NODE_CLASS_NAME
        {
            get
            {
                return "Cast to Bool";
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
        /// Shared by every instance and handed to the base constructor. InputTypes and OutputTypes
        /// return these same lists, so edits through them change all Cast to Bool nodes.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>()
        {
			(NodeFactory.VarType.Bool)
        };

        static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            (NodeFactory.VarType.Bool)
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
        BoolOutput m_ResultOutput;

        public CastToBoolNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        public CastToBoolNode(NodeTree nodeTree, Nodes.FileIO.NodeFile nodeFile, Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
			m_InputValue = Inputs[0];
			m_InputValue.CompatibleTypes = new List<NodeFactory.VarType> { NodeFactory.VarType.String };
			m_InputValue.DisplayName = "input";

			// The as-cast yields null unless the output at index 0 is a BoolOutput, and the next
			// two lines depend on that.
			m_ResultOutput = Outputs[0] as BoolOutput;
			m_ResultOutput.DisplayName = "result";
			m_ResultOutput.SetGetValueFunc(m_InputValue.GetBool);
		}

    }

}
