/*
 * Defines a boolean literal node whose ports depend on its variable mode: after VariableMode is
 * set to literal, MakeIO adds an input only when IsSetter holds, and a BoolOutput carrying the
 * stored value only when IsGetter holds. One constructor builds a fresh node with new port ids and
 * no connections. The other rebuilds a saved node from a file entry, taking the port ids, links
 * and stored value from it.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class BoolNode : NodeBase
    {
        public static string NODE_GUID { get => "2fbfaade-e116-4c28-9999-1c24e8fdfb2b"; }
        public static string NODE_CLASS_NAME { get => "Boolean"; }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>();
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        /// <summary>
        /// Lists a single Bool output, the same type MakeIO gives the getter port.
        /// </summary>
        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>()
        {
            NodeFactory.VarType.Bool
        };
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        private BoolOutput m_BoolOutput;
        private InputBase m_BoolInput;

        public BoolNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = NodeBase.VarMode.literal;
            MakeIO(nodeInstanceGuid,
                false,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public BoolNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = NodeBase.VarMode.literal;
            // Each argument uses the same IsSetter/IsGetter test as MakeIO, so the entry's
            // Inputs[0] or Outputs[0] is read only when that port will exist. The saved value is
            // looked up in nodeFile.BoolList by the output's id, and false is used when there is
            // no output.
            MakeIO(nodeFileEntry.Identity,
                IsGetter? nodeFile.BoolList[nodeFileEntry.Outputs[0].Identity] : false,
                IsSetter? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID, IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID, IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID);
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        private void MakeIO(Guid nodeInstanceGuid, bool boolValue, 
            Guid inputId, Guid inputRef, Guid outputId, Guid outputRef)
        {
            if (IsSetter)
            {
                m_BoolInput = new InputBase(NodeTree, nodeInstanceGuid, inputId, "Boolean", NodeFactory.VarType.Bool, SYMBOL_CIRCLE_FILLED);
                m_BoolInput.OutputReference = inputRef;
                Inputs.Add(m_BoolInput);
            }
            

            if (IsGetter)
            {
                // No value delegate is passed here; instead the value is assigned to BoolValue on
                // the next line.
                m_BoolOutput = new BoolOutput(NodeTree, nodeInstanceGuid, outputId, null, true);
                m_BoolOutput.BoolValue = boolValue;
                m_BoolOutput.InputReference = outputRef;
                Outputs.Add(m_BoolOutput);
            }
        }
    }
}
