/*
 * Implements a loop node that visits every object in ObjectManager.Instance.Objects within a
 * single RunAction call. For each object it publishes the object's Guid on the scene-object output
 * and then runs the loop output. After the loop it runs the completed output if that output is
 * connected. Port indices follow the static lists: input 0 is flow, and outputs 0, 1 and 2 are
 * completed, loop and current object.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class ForEachSceneObjectNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "b7e2c8a1-9f4d-4e2a-8c2b-7e2b1a7c2f4f"; } }
        public static string NODE_CLASS_NAME { get { return "For Each Scene Object"; } }
        public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        private InputBase m_FlowInput;
        private OutputBase m_ExitFlowOutput;
        private OutputBase m_LoopBodyOutput;
        private GameObjectOutput m_CurrentObjectOutput;

        static ForEachSceneObjectNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow
            };

            m_OutputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,   // exit
                NodeFactory.VarType.Flow,   // loop body
                NodeFactory.VarType.GameObject // current scene object
            };
        }

        public ForEachSceneObjectNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        public ForEachSceneObjectNode(NodeTree nodeTree, FileIO.NodeFile nodeFile, FileIO.NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(FileIO.NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "";
            m_FlowInput.RunAction = RunAction;

            m_ExitFlowOutput = Outputs[0];
            m_ExitFlowOutput.DisplayName = "completed";

            m_LoopBodyOutput = Outputs[1];
            m_LoopBodyOutput.DisplayName = "loop";

            // The `as` cast yields null if the base created a different output type, and the next
            // line would then throw.
            m_CurrentObjectOutput = Outputs[2] as GameObjectOutput;
            m_CurrentObjectOutput.DisplayName = "scene object";
        }

        public void RunAction()
        {
            // The loop body runs synchronously inside this loop, so nodes reading the scene-object
            // output during the body see the current object. After the loop, the output still
            // holds the last object's Guid. With no objects, the body never runs but completed
            // still fires.
            foreach (ObjectIdentifierData obj in ObjectManager.Instance.Objects)
            {
                m_CurrentObjectOutput.GameObjectValue = obj.Guid;
                RunFlowOutput(m_LoopBodyOutput);
            }

            if (m_ExitFlowOutput.HasValidConnection())
            {
                RunFlowOutput(m_ExitFlowOutput);
            }
        }
    }
}
