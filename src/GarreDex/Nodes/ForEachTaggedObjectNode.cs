/*
 * Implements a loop node that visits, within a single RunAction call, each object in
 * ObjectManager.Instance.Objects for which HasTag returns true for the tag input. For each
 * matching object it sets the scene-object output to the object's Guid and runs the loop output
 * synchronously. After all objects are checked, it runs the completed output if that output is
 * connected. Port indices follow the static lists: inputs 0 and 1 are flow and tag, and outputs 0,
 * 1 and 2 are completed, loop and current object.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class ForEachTaggedObjectNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "eae990b1-568d-4f37-a452-54d792d3dc28"; } }
        public static string NODE_CLASS_NAME { get { return "For Each Tagged Object"; } }
        public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        private InputBase m_FlowInput;
        private InputBase m_TagInput;
        private OutputBase m_ExitFlowOutput;
        private OutputBase m_LoopBodyOutput;
        private GameObjectOutput m_CurrentObjectOutput;

        static ForEachTaggedObjectNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.String  // tag
            };

            m_OutputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,   // exit
                NodeFactory.VarType.Flow,   // loop body
                NodeFactory.VarType.GameObject // current scene object
            };
        }

        public ForEachTaggedObjectNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        public ForEachTaggedObjectNode(NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "";
            m_FlowInput.RunAction = RunAction;

            m_TagInput = Inputs[1];
            m_TagInput.DisplayName = "tag";

            m_ExitFlowOutput = Outputs[0];
            m_ExitFlowOutput.DisplayName = "completed";

            m_LoopBodyOutput = Outputs[1];
            m_LoopBodyOutput.DisplayName = "loop";

            // A null result from the `as` cast makes the following line throw.
            m_CurrentObjectOutput = Outputs[2] as GameObjectOutput;
            m_CurrentObjectOutput.DisplayName = "scene object";
        }

        public void RunAction()
        {
            // The tag is read once before the loop, so every object is compared against the same
            // value even if the loop body changes what feeds the tag input.
            string tag = m_TagInput.GetString();

            foreach (ObjectIdentifierData obj in ObjectManager.Instance.Objects)
            {
                // Objects that fail the tag check are skipped entirely, so the scene-object output
                // keeps the previous match's Guid. If nothing matches, the body never runs but
                // completed still fires.
                if (obj.HasTag(tag))
                {
                    m_CurrentObjectOutput.GameObjectValue = obj.Guid;
                    RunFlowOutput(m_LoopBodyOutput);
                }
            }

            if (m_ExitFlowOutput.HasValidConnection())
            {
                RunFlowOutput(m_ExitFlowOutput);
            }
        }
    }
}
