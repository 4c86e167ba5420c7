/*
 * Reads the scene object id from the single GameObject input, looks it up in the ObjectManager and
 * returns that object's Name through one string output. The static constructor fixes the port
 * layout, and MakeIO binds those ports and registers GetObjectName as the output's value function,
 * so the name is worked out on each read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using static GarreDex.Nodes.NodeFactory;

namespace GarreDex.Nodes
{
    /// <summary>
    /// Node that outputs the display name of the connected scene object.
    /// </summary>
    public class GetSceneObjectNameNode : NodeBase
    {
        /// <summary>
        /// Shared by all instances and filled once by the static constructor, which runs before the
        /// first instance is built and so before these lists reach the base constructor.
        /// </summary>
        private static List<VarType> m_InputTypes;
        private static List<VarType> m_OutputTypes;

        private InputBase m_GameObjectInput;
        private StringOutput m_ObjectNameOutput;

        public static string NODE_GUID { get { return "43738c4b-cd23-45b4-ae3e-94ccc989c96a"; } }
        public static string NODE_CLASS_NAME { get { return "Scene Object Name"; } }
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }
        public static List<VarType> InputTypes { get { return m_InputTypes; } }
        public static List<VarType> OutputTypes { get { return m_OutputTypes; } }

        public GetSceneObjectNameNode(NodeTree nodeTree,  Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid, null, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {

        }

        /// <summary>
        /// Nothing beyond the file entry's identity is restored, as this node keeps no extra data.
        /// </summary>
        public GetSceneObjectNameNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity, nodeFileEntry, m_InputTypes, m_OutputTypes, VarMode.notAVariable)
        {
        }

        static GetSceneObjectNameNode()
        {
            m_InputTypes = new List<VarType>();
            m_OutputTypes = new List<VarType>();

            // Inputs
            m_InputTypes.Add(VarType.GameObject);

            // Outputs
            m_OutputTypes.Add(VarType.String);
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_GameObjectInput = Inputs[0];
            m_GameObjectInput.DisplayName = "object";

            // Depends on output 0 being declared as String in the static constructor; any other
            // type makes this cast give null.
            m_ObjectNameOutput = Outputs[0] as StringOutput;
            m_ObjectNameOutput.DisplayName = "name";
            // Unlike CompareTagsNode, no per-frame cache is kept, so each read repeats the lookup.
            m_ObjectNameOutput.SetGetValueFunc(GetObjectName);
        }

        /// <summary>
        /// Unlike CompareTagsNode, the connection is not checked; the id is looked up as is.
        /// </summary>
        private string GetObjectName()
        {
            var guid = m_GameObjectInput.GetGameObjectId();

            // The local named gameObject holds identifier data, not a Unity GameObject.
            ObjectIdentifierData gameObject = ObjectManager.Instance.GetObjectIdentifierData(guid);
            // An object the ObjectManager does not know gives an empty string rather than null.
            if (gameObject != null)
            {
                return gameObject.Name;
            }
            else
            return string.Empty;
        }
    }
}
