/*
 * Literal integer node whose ports depend on its variable mode. The constructors set VariableMode
 * to literal before calling MakeIO, which adds an input when IsSetter holds and an IntOutput
 * carrying the literal when IsGetter holds. Loading reads the stored integer from the file's int
 * list, keyed by the output's identity, and restores connection references and the group.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class IntNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "e8e4f211-b920-40d0-b946-684ca29b84e9"; } }
        public static string NODE_CLASS_NAME { get { return "Number"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName {get{ return NODE_CLASS_NAME; } }

        static private List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>() {};
        static private List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>() {NodeFactory.VarType.Int};

        static public List<NodeFactory.VarType> InputTypes {get => m_InputTypes;}
        static public List<NodeFactory.VarType> OutputTypes {get => m_OutputTypes;}

        private IntOutput m_IntOutput;
        private InputBase m_IntInput;

        /// <summary>
        /// New nodes get fresh port guids, no connections and the value 0.
        /// </summary>
        public IntNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = VarMode.literal;
            MakeIO(nodeInstanceGuid, 0,Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public IntNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = VarMode.literal;
            // The int list is only consulted when IsGetter holds; otherwise the value is 0 and no
            // lookup happens.
            Int32 newIntValue = IsGetter ? nodeFile.IntList[nodeFileEntry.Outputs[0].Identity] : 0;
            MakeIO(nodeFileEntry.Identity,
                   newIntValue,
                   IsSetter ? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                   IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                   IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                   IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID);
            // Group membership is restored only on load; new nodes keep the base default.
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// intInputRef and intOutputRef are copied into OutputReference and InputReference,
        /// restoring links on load or leaving INVALID_GUID on new nodes.
        /// </summary>
        private void MakeIO(Guid nodeInstanceGuid, int intValue, Guid intInputId, Guid intInputRef, Guid intOutputId, Guid intOutputRef)
        {
            if (IsSetter)
            {
                m_IntInput = new InputBase(NodeTree, nodeInstanceGuid, intInputId, "Integer", NodeFactory.VarType.Int, SYMBOL_CIRCLE_FILLED);
                m_IntInput.OutputReference = intInputRef;
                Inputs.Add(m_IntInput);
            }

            if (IsGetter)
            {
                m_IntOutput = new IntOutput(NodeTree, nodeInstanceGuid, intOutputId, null, true, "Number");
                m_IntOutput.IntValue = intValue;
                m_IntOutput.InputReference = intOutputRef;
                Outputs.Add(m_IntOutput);
            }
        }
    }
}
