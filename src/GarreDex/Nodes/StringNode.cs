/*
 * Text literal node with one string output. The base constructor is given the port type lists and
 * a literal mode, and MakeIO captures the created StringOutput, which must be set before the file
 * constructor body runs. That constructor then copies the stored text, looked up in the file's
 * string list by the output's identity, into the output.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class StringNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "d54e2397-533d-4772-9cd1-ae8339f270f1"; } }
        public static string NODE_CLASS_NAME { get { return "Text"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName {get{ return NODE_CLASS_NAME; } }

        static private List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>() {};
        static private List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>() {NodeFactory.VarType.String};

        static public List<NodeFactory.VarType> InputTypes {get => m_InputTypes;}
        static public List<NodeFactory.VarType> OutputTypes {get => m_OutputTypes;}

        private StringOutput m_StringOutput;
        private String m_InitialStringValue = String.Empty;

        /// <summary>
        /// New nodes leave the output's StringValue as the output itself initializes it; only the
        /// file constructor assigns it.
        /// </summary>
        public StringNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.literal)
        {
        }

        public StringNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.literal)
        {
            // With a null file no lookup happens and the output gets String.Empty.
            if(nodeFile != null)
            {
                m_InitialStringValue = nodeFile.StringList[nodeFileEntry.Outputs[0].Identity];
            }
            m_StringOutput.StringValue = m_InitialStringValue;
        }
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_StringOutput = Outputs[0] as StringOutput;
        }
    }
}
