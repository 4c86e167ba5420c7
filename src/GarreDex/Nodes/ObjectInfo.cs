/*
 * Reports the name of a connected scene object as a text output. The base constructor builds one
 * GameObject input and one String output from the static type lists. MakeIO labels them and
 * attaches GetObjectName as the output's value function. The name is looked up through
 * ObjectManager each time the output is read, so nothing is cached on the node.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using InputReference = System.Guid;
using OutputReference = System.Guid;

namespace GarreDex.Nodes
{
    public class ObjectInfo : NodeBase
    {
        public static string NODE_GUID { get { return "19d04c80-fddc-43f5-a56e-213919349706"; } }
        public static string NODE_CLASS_NAME { get { return "Object Info"; } }

        public override Guid NodeClassGuid { get { return Guid.Parse( NODE_GUID ); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes =
            new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.GameObject,
            };

        public static List<NodeFactory.VarType> InputTypes
        {
            get { return m_InputTypes; }
        }

        private static List<NodeFactory.VarType> m_OutputTypes =
            new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.String,
            };

        public static List<NodeFactory.VarType> OutputTypes
        {
            get { return m_OutputTypes; }
        }

        private InputBase m_ObjectInput;
        private StringOutput m_NameOutput;


        public ObjectInfo( NodeTree nodeTree, Guid nodeInstanceGuid
                   ) : base( nodeTree, nodeInstanceGuid
                             , (NodeFileEntry)null
                             , m_InputTypes
                             , m_OutputTypes )
        {
        }

        public ObjectInfo( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry
                   ) : base( nodeTree, nodeFileEntry.Identity
                             , nodeFileEntry
                             , m_InputTypes
                             , m_OutputTypes )
        {
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry)
        {
            m_ObjectInput = Inputs[0];
            m_ObjectInput.DisplayName = "object";

            // Cast so SetGetValueFunc is available; this slot comes from the String entry of
            // m_OutputTypes.
            m_NameOutput = Outputs[0] as StringOutput;
            m_NameOutput.DisplayName = "name";
            m_NameOutput.SetGetValueFunc(GetObjectName);
        }

        /// <summary>
        /// Returns an empty string both when the input is unlinked and when ObjectManager does not
        /// know the id. Consumers therefore cannot tell these cases apart from an object whose name
        /// is empty.
        /// </summary>
        private string GetObjectName()
        {
            if (!m_ObjectInput.HasValidConnection()) return "";

            Guid go = m_ObjectInput.GetGameObjectId();
            ObjectIdentifierData objIdData = ObjectManager.Instance.GetObjectIdentifierData(go);
            if (objIdData == null) return "";

            return objIdData.Name;
        }
    }
}
