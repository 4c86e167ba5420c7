/*
 * Implements a branch node that reads its boolean condition and triggers exactly one of its "true"
 * or "false" flow outputs. It does this by looking up the connected input in NodeTree.Inputs and
 * calling that input's RunAction directly. Ports are created by a private MakeIO overload. The
 * new-node constructor passes fresh port GUIDs with INVALID_GUID references, while the load
 * constructor passes identities and connections read by position from a NodeFileEntry. Only the
 * load path restores GroupGuid.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class IfNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "724156c8-3521-49f3-ab62-2db197ed6660"; } }
        public static string NODE_CLASS_NAME { get { return "If"; } }
        public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        private InputBase m_BoolInput;

        private OutputBase m_IfTrueOutput;
        private OutputBase m_IfFalseOutput;

        static IfNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>
            { 
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Bool,
            };
            m_OutputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.Flow,
            };
        }

        public IfNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            // Each port receives a fresh identity paired with an INVALID_GUID reference, so a new
            // node starts fully unconnected.
            MakeIO(
                nodeInstanceGuid,
                System.Guid.NewGuid(),
                NodeTree.INVALID_GUID,
                System.Guid.NewGuid(),
                NodeTree.INVALID_GUID,
                System.Guid.NewGuid(),
                NodeTree.INVALID_GUID,
                System.Guid.NewGuid(),
                NodeTree.INVALID_GUID);
        }

        public IfNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // Saved ports are read by position: Inputs[0] is flow, Inputs[1] is the condition,
            // Outputs[0] is true and Outputs[1] is false. An entry with fewer ports throws.
            MakeIO(
                nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity,
                nodeFileEntry.Inputs[0].ConnectionGuid,
                nodeFileEntry.Inputs[1].Identity,
                nodeFileEntry.Inputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[0].Identity,
                nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity,
                nodeFileEntry.Outputs[1].ConnectionGuid);

            GroupGuid = nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// Arguments come in identity/reference pairs. Ports are added to Inputs and Outputs in
        /// this order, which is the order the load constructor reads them back.
        /// </summary>
        private void MakeIO(
            System.Guid nodeInstanceGuid,
            System.Guid flowInputId, System.Guid flowInputRef,
            System.Guid boolInputId, System.Guid boolInputRef,
            System.Guid ifTrueOutputId, System.Guid ifTrueOutRef,
            System.Guid ifFalseOutputId, System.Guid ifFalseOutputRef)

        {
            InputBase flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            // Binding RunAction to the flow input is what makes triggering the flow input evaluate
            // the branch.
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_BoolInput = new InputBase(NodeTree, nodeInstanceGuid, boolInputId, "condition", NodeFactory.VarType.Bool, SYMBOL_CIRCLE_FILLED);
            m_BoolInput.OutputReference = boolInputRef;
            Inputs.Add(m_BoolInput);

            m_IfTrueOutput = new OutputBase(NodeTree, nodeInstanceGuid, ifTrueOutputId, "true", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_IfTrueOutput.InputReference = ifTrueOutRef;
            Outputs.Add(m_IfTrueOutput);

            m_IfFalseOutput = new OutputBase(NodeTree, nodeInstanceGuid, ifFalseOutputId, "false", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_IfFalseOutput.InputReference = ifFalseOutputRef;
            Outputs.Add(m_IfFalseOutput);
        }

        /// <summary>
        /// Only the branch that matches the condition is considered. If that branch is unconnected,
        /// nothing runs and there is no fallback to the other branch. For example, with the
        /// condition false, "true" connected and "false" unconnected, flow stops here.
        /// </summary>
        public void RunAction()
        {
            bool condition = m_BoolInput.GetBool();
            if (condition && m_IfTrueOutput.InputReference != NodeTree.INVALID_GUID)
            {
                // The stored reference is a key into the tree's Inputs. A null entry is skipped
                // rather than invoked.
                InputBase ifTrueInput = NodeTree.Inputs[m_IfTrueOutput.InputReference];
                if (ifTrueInput != null)
                {
                    ifTrueInput.RunAction();
                }
            }
            else if (!condition && m_IfFalseOutput.InputReference != NodeTree.INVALID_GUID)
            {
                InputBase ifFalseInput = NodeTree.Inputs[m_IfFalseOutput.InputReference];
                if (ifFalseInput != null)
                {
                    ifFalseInput.RunAction();
                }
            }
        }
    }
}
