/*
 * Defines the graph's start node, which has no inputs and a single flow output labelled "Start".
 * The static lists describe that port layout, and the base constructor builds the ports from those
 * lists. MakeIO only captures Outputs[0] and sets its label. This class defines no run method of
 * its own, so it contains no logic that triggers the output.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class StartNode : NodeBase, INodeBase
    {
        public static string NODE_GUID { get { return "69853710-555c-4ab9-9893-916bc366bc93"; } }
        public static string NODE_CLASS_NAME { get { return "Start"; } }
        public override System.Guid NodeClassGuid { get { return System.Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }
        private OutputBase m_FlowOutput;

        static StartNode()
        {
            // An empty input list, so the node exposes no input ports that other nodes could
            // connect to.
            m_InputTypes = new List<NodeFactory.VarType>();
            m_OutputTypes = new List<NodeFactory.VarType>
            {
                NodeFactory.VarType.Flow,
            };
        }

        public StartNode(NodeTree nodeTree, System.Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        public StartNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            // Outputs[0] exists because the output list holds exactly one Flow entry.
            m_FlowOutput = Outputs[0];
            m_FlowOutput.DisplayName = "Start";
        }
    }
}
