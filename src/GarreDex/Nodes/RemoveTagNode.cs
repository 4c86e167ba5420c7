/*
 * Flow node that removes one tag from a scene object's identifier data each time its flow input
 * fires, then passes the flow on. The object is resolved from the object input's id through
 * ObjectManager, and the tag comes from the string input. Every path through RunAction ends in
 * Run(). A missing connection, an unknown object or an empty tag therefore skips the removal
 * without stopping the flow.
 */
using System;
using System.Collections.Generic;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Core.Components;

namespace GarreDex.Nodes
{
    public class RemoveTagNode : NodeBase, INodeBase
    {
        #region static

        public static string NODE_GUID { get { return "ee056e4a-20a7-4ee3-aaae-75b1199c89b5"; } }
        public static string NODE_CLASS_NAME { get { return "Remove Tag"; } }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        /// <summary>
        /// Slot order used by MakeIO: input 0 is flow, input 1 is the tag and input 2 is the
        /// object.
        /// </summary>
        static RemoveTagNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.String,
                NodeFactory.VarType.GameObject
        };

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
            };
        }

        #endregion

        #region variables

        private InputBase m_FlowInput;
        private InputBase m_TagInput;
        private InputBase m_ObjectInput;        

        #endregion

        #region functions

        public RemoveTagNode(NodeTree nodeTree, System.Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {            
        }

        //deserialize
        public RemoveTagNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            //input 0: flow condition
            m_FlowInput = Inputs[0] as InputBase;
            m_FlowInput.DisplayName = "";
            // Firing the flow input runs RunAction below.
            m_FlowInput.RunAction = RunAction;

            //input 1: tag 
            m_TagInput = Inputs[1] as InputBase;
            m_TagInput.DisplayName = "tag";

            //input 2: object
            m_ObjectInput = Inputs[2] as InputBase;
            m_ObjectInput.DisplayName = "object";            
        }

        public void RunAction()
        {
            // Both data inputs must be connected. Each early exit still calls Run so that
            // downstream nodes keep executing.
            if (!m_ObjectInput.HasValidConnection() ||
                !m_TagInput.HasValidConnection())
            {
                Run();
                return;
            }

            // Yields null when no identifier data is found for that object id, which is handled
            // just below.
            var id = ObjectManager.Instance.GetObjectIdentifierData(m_ObjectInput.GetGameObjectId());

            if (id == null)
            {
                Run();
                return;
            }

            var tag = m_TagInput.GetString();

            // A null or empty tag is skipped rather than passed to RemoveTag.
            if (!string.IsNullOrEmpty(tag))
            {
                id.RemoveTag(tag);
            }            

            Run();
        }

        #endregion
    }
}
