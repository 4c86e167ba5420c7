/*
 * Flow node that stops highlighting a scene object each time its flow input fires, then passes the
 * flow on. The object's identifier data is resolved through ObjectManager, and its transform is
 * handed to the highlighting system reached through the tree's ReferenceProvider. If the object
 * input is unconnected or the object is unknown, the stop call is skipped, but Run() still
 * continues the flow.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using UnityEngine;

namespace GarreDex.Nodes
{
    public class StopHighlightingNode : NodeBase, INodeBase
    {
        #region static

        public static string NODE_GUID { get { return "c2b57b33-1f37-4c76-83ff-66366ae60701"; } }
        public static string NODE_CLASS_NAME { get { return "Stop Highlighting"; } }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        static StopHighlightingNode()
        {
            // Slot order used by MakeIO: input 0 is flow and input 1 is the object.
            m_InputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.GameObject,
        
            };

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
            };
        }

        #endregion variables

        private InputBase m_FlowInput;
        private InputBase m_ObjectInput;        

        #region constructors and functions

        public StopHighlightingNode(NodeTree nodeTree, System.Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {            
        }

        //deserialize
        public StopHighlightingNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            //input 0: flow input
            m_FlowInput = Inputs[0] as InputBase;            
            // Firing the flow input runs StopHighlighting.
            m_FlowInput.RunAction = StopHighlighting;
            m_ObjectInput = Inputs[1] as InputBase;
            m_ObjectInput.DisplayName = "Object";            
        }

        private void StopHighlighting()
        {
            // With no object connected, nothing is stopped and execution falls through to Run.
            if (m_ObjectInput.HasValidConnection())
            {
                var id = ObjectManager.Instance.GetObjectIdentifierData(m_ObjectInput.GetGameObjectId());

                // Unknown object: the flow continues without calling the highlighting system.
                if (id == null)
                {
                    Run();
                    return;
                }

                var transform = id.gameObject.transform;
                // The object's transform is passed here, the same kind of value
                // StartHighlightingNode passes when it starts highlighting.
                NodeTree.ReferenceProvider.HopperReference.HopperHighlightingSystem.StopHighlighting(transform);
            }

            // Runs after a stop or when no object is connected, so downstream nodes still execute.
            Run();
        }

        #endregion
    }
}
