/*
 * Flow node that starts highlighting a scene object each time its flow input fires, then passes
 * the flow on. The object's identifier data is resolved through ObjectManager. Its transform is
 * handed to the highlighting system reached through the tree's ReferenceProvider, together with an
 * outline flag and, when the color input is connected, a color. An unconnected object input or an
 * unknown object skips the highlight, but Run() still continues the flow.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using UnityEngine;

namespace GarreDex.Nodes
{
    public class StartHighlightingNode : NodeBase, INodeBase
    {
        #region static

        public static string NODE_GUID { get { return "590bb230-94f2-43ec-b24e-98c1084914aa"; } }
        public static string NODE_CLASS_NAME { get { return "Start Highlighting"; } }

        public override System.Guid NodeClassGuid => System.Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;

        private static List<NodeFactory.VarType> m_InputTypes;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        static StartHighlightingNode()
        {
            // Slot order used by MakeIO: flow, object, outline flag, then color.
            m_InputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
                NodeFactory.VarType.GameObject,
                NodeFactory.VarType.Bool,
                NodeFactory.VarType.Color,
            };

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
            };
        }

        #endregion variables

        private InputBase m_FlowInput;
        private InputBase m_ObjectInput;
        private InputBase m_UseOutlineInput;
        private InputBase m_ColorInput;

        string m_IconAssetGuidString;

        #region constructors and functions

        public StartHighlightingNode(NodeTree nodeTree, System.Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {            
        }

        //deserialize
        public StartHighlightingNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            //input 0: flow input
            m_FlowInput = Inputs[0] as InputBase;            
            // Firing the flow input runs StartHighlighting.
            m_FlowInput.RunAction = StartHighlighting;
            m_ObjectInput = Inputs[1] as InputBase;
            m_ObjectInput.DisplayName = "Object";
            m_UseOutlineInput = Inputs[2] as InputBase;
            m_UseOutlineInput.DisplayName = "Use Outline";
            m_ColorInput = Inputs[3] as InputBase;
            m_ColorInput.DisplayName = "Color";
        }

        private void StartHighlighting()
        {
            // An unconnected object input skips straight to Run at the end.
            if (m_ObjectInput.HasValidConnection())
            {
                var id = ObjectManager.Instance.GetObjectIdentifierData(m_ObjectInput.GetGameObjectId());

                // Unknown object: the flow continues without highlighting.
                if (id == null)
                {
                    Run();
                    return;
                }

                var transform = id.gameObject.transform;

                // The texture argument is null on both calls below.
                Texture2D texture = null;

                // The overload without a color is used unless the color input is connected. The
                // outline flag is read from its input either way.
                if(!m_ColorInput.HasValidConnection())
                {
                    NodeTree.ReferenceProvider.HopperReference.HopperHighlightingSystem.StartHighlighting(transform, m_UseOutlineInput.GetBool(), texture);
                }
                else
                {
                    NodeTree.ReferenceProvider.HopperReference.HopperHighlightingSystem.StartHighlighting(transform, m_UseOutlineInput.GetBool(), texture, m_ColorInput.GetColor());
                }
         
            }

            // Reached after a highlight or when no object is connected, so the flow always
            // continues.
            Run();
        }

        #endregion
    }
}
