/*
 * Outputs the source text with every occurrence of a stored key replaced by the replace input's
 * value, computed each time the output is read. Unlike nodes that hand their type lists to the
 * base, this class builds its own ports in MakeIO. New nodes get fresh port Guids, while loaded
 * nodes take the port identities and connection Guids from the file entry. The key is not an
 * input: it is read from the file's string list through the entry's extra data id, and a new node
 * starts with an empty key. With an empty key the output stays empty.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class ReplaceTextNode : NodeBase, INodeBase
    {
        #region static

        public static string NODE_GUID { get { return "1b273f78-38cd-4c9d-b694-831e7d6af27e"; } }
        public static string NODE_CLASS_NAME { get { return "Replace Text"; } }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        static ReplaceTextNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>()
            {
               NodeFactory.VarType.String,
               NodeFactory.VarType.String,
            };

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.String,
            };
        }

        #endregion

        #region variables

        private InputBase m_SourceInput;
        private InputBase m_ReplaceInput;
        private StringOutput m_ResultOutput;

        private float m_Result = 0;

        private string m_Key;        
        #endregion

        #region functions


        /// <summary>
        /// New node: every port gets a fresh Guid with INVALID_GUID as its connection, so it starts
        /// unconnected.
        /// </summary>
        public ReplaceTextNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {

            m_Key = "";
            MakeIO(nodeInstanceGuid, System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                System.Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        //deserialize
        public ReplaceTextNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // Indexed directly with no INVALID_GUID check, so a loaded entry has to carry a valid
            // string id for the key.
            m_Key = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];

            // Entry inputs 0 and 1 map to source and replace, and output 0 maps to result. This
            // matches the order MakeIO adds the ports.
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid);

            // Only the loading path copies a group Guid.
            GroupGuid = nodeFileEntry.GroupGuid;

        }

        void MakeIO(Guid nodeInstanceGuid, Guid sourceInputId, Guid sourceInputRef, Guid replaceInputId, Guid replaceInputRef,
            Guid resultOutputId, Guid resultOutputRef)
        {


            m_SourceInput = new InputBase(NodeTree, nodeInstanceGuid, sourceInputId, "source", NodeFactory.VarType.String, SYMBOL_CIRCLE_FILLED);
            m_SourceInput.OutputReference = sourceInputRef;
            Inputs.Add(m_SourceInput);

            // Besides String connections, the replace input lists these types as compatible.
            m_ReplaceInput = new InputBase(NodeTree, nodeInstanceGuid, replaceInputId, "replace", NodeFactory.VarType.String, SYMBOL_CIRCLE_FILLED)
            {
                CompatibleTypes = new List<NodeFactory.VarType>()
                {
                    NodeFactory.VarType.GameObject,
                    NodeFactory.VarType.Float,
                    NodeFactory.VarType.Bool,
                    NodeFactory.VarType.Int,
                    NodeFactory.VarType.Vector2,
                    NodeFactory.VarType.Vector3,
                    NodeFactory.VarType.Vector4,
                }
            };
            m_ReplaceInput.OutputReference = replaceInputRef;
            Inputs.Add(m_ReplaceInput);

            // Replace is passed as the getter, so the result is recomputed on every read.
            m_ResultOutput = new StringOutput(NodeTree, nodeInstanceGuid, resultOutputId, Replace, false, "Text");
            m_ResultOutput.InputReference = resultOutputRef;
            m_ResultOutput.DisplayName = "result";
            Outputs.Add(m_ResultOutput);
        }

        /// <summary>
        /// Returns "" when the source is unconnected or the key is empty. Example: source "a-b-a",
        /// key "a" and replace "x" give "x-b-x", because string.Replace substitutes every
        /// occurrence.
        /// </summary>
        private string Replace()
        {
            if (!m_SourceInput.HasValidConnection())
            {
                return "";
            }

            if (string.IsNullOrEmpty(m_Key))
            {
                return "";
            }

            var text = m_SourceInput.GetString().Replace(m_Key, m_ReplaceInput.GetString());
            return text;
        }
        #endregion
    }
}
