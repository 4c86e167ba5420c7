/*
 * Adds a text tag to a scene object each time the node's flow input fires. The static constructor
 * fixes the connector layout shared by every instance, and both constructors hand that layout to
 * the base. MakeIO then binds the created connectors by position and hooks RunAction to the flow
 * input. RunAction resolves the object through ObjectManager and adds the tag only when one is
 * present. It calls Run() on each of its exit paths, so the graph moves on whether or not a tag
 * was added.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using UnityEngine;

using GarreDex.Core.Components;

namespace GarreDex.Nodes
{
    public class AddTagNode : NodeBase, INodeBase
    {
        //--------------------------------------------
        // Static Members

        public static string NODE_GUID { get => "fd679489-700d-437e-afb6-ab6ed1c8d393"; }
        public static string NODE_CLASS_NAME { get => "Add Tag"; }
        public override Guid NodeClassGuid { get => Guid.Parse(NODE_GUID); }
        public override string NodeClassName { get => NODE_CLASS_NAME; }


        private static List<NodeFactory.VarType> m_InputTypes;
        public static List<NodeFactory.VarType> InputTypes { get => m_InputTypes; }

        private static List<NodeFactory.VarType> m_OutputTypes;
        public static List<NodeFactory.VarType> OutputTypes { get => m_OutputTypes; }

        /// <summary>
        /// List order sets the connector positions: input 0 is flow, 1 is the tag string and 2 is
        /// the object. MakeIO indexes by these positions, so reordering this list would rebind the
        /// fields to the wrong connectors.
        /// </summary>
        static AddTagNode()
        {
            List<NodeFactory.VarType> inputTypes = new List<NodeFactory.VarType>();
            inputTypes.Add(NodeFactory.VarType.Flow);
            inputTypes.Add(NodeFactory.VarType.String);
            inputTypes.Add(NodeFactory.VarType.GameObject);

            m_InputTypes = inputTypes;

            List<NodeFactory.VarType> outputTypes = new List<NodeFactory.VarType>();
            outputTypes.Add(NodeFactory.VarType.Flow);

            m_OutputTypes = outputTypes;
        }

        //--------------------------------------------
        // Instance Members

        private InputBase m_FlowInput;
        private InputBase m_TagInput;
        private InputBase m_ObjectInput;



        //--------------------------------------------
        // Instance Functions

        public AddTagNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
        }

        public AddTagNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, NodeBase.VarMode.notAVariable)
        {
        }

        // Make the connectors
        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_FlowInput = Inputs[0];
            m_FlowInput.DisplayName = "";
            // Assigning the callback is what makes an incoming flow execute this node's action.
            m_FlowInput.RunAction = RunAction;

            m_TagInput = Inputs[1];
            m_TagInput.DisplayName = "tag";

            m_ObjectInput = Inputs[2];
            m_ObjectInput.DisplayName = "object";
        }

        public void RunAction()
        {
            // Guard clauses to ensure everything is connected 
            if (!m_ObjectInput.HasValidConnection() || !m_TagInput.HasValidConnection())
            {
                // An unconnected tag or object skips the tagging but still continues the flow,
                // instead of stopping the graph at this node.
                Run();
                return;
            }

            // The connected object's id is looked up in ObjectManager. A null result means there
            // is no matching entry, and it is handled the same way as a missing connection.
            var obj = ObjectManager.Instance.GetObjectIdentifierData(m_ObjectInput.GetGameObjectId());
            if (obj == null)
            {
                Run();
                return;
            }

            var tagValue = m_TagInput.GetString();
            // A null or empty tag leaves the object untouched, so an empty string input adds
            // nothing.
            if (!string.IsNullOrEmpty(tagValue))
            {
                obj.AddTag(tagValue);
            }
            
            Run();
        }
    }
}
