/*
 * Provides a node with no inputs and one text output that reports the current local date and time
 * as an XML date-time string. The static InputTypes and OutputTypes lists describe that shape: an
 * empty input list and a single String output. A new node gets a fresh output identity with no
 * connection. A loaded node restores its identity, its group, and the first saved output's
 * identity and connection before MakeIO builds the output.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using InputReference = System.Guid;
using OutputReference = System.Guid;

namespace GarreDex.Nodes
{
    public class IsoDateTimeNode : NodeBase
    {
        public static string NODE_GUID { get { return "5ae4b120-9e76-4e8e-b1b8-137953a99ad8"; } }
        public static string NODE_CLASS_NAME { get { return "ISO Date and Time"; } }

        public override Guid NodeClassGuid { get { return Guid.Parse( NODE_GUID ); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private static List<NodeFactory.VarType> m_InputTypes =
        new List<NodeFactory.VarType>()
        {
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


        private StringOutput m_StringOutput;


        public IsoDateTimeNode( NodeTree nodeTree, Guid nodeInstanceGuid ) : base( nodeTree, nodeInstanceGuid )
        {
            MakeIO( nodeInstanceGuid
                , Guid.NewGuid()
                , NodeTree.INVALID_GUID
                );
        }

        public IsoDateTimeNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry ) : base( nodeTree, nodeFileEntry.Identity )
        {
            MakeIO( nodeFileEntry.Identity
                , nodeFileEntry.Outputs[0].Identity
                , nodeFileEntry.Outputs[0].ConnectionGuid
                );
            GroupGuid=nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// The output reads through GetDateTimeString, so the time is taken when a consumer asks
        /// for the value, not when the node is created or loaded.
        /// </summary>
        private void MakeIO( Guid nodeInstanceGuid, Guid stringOutputId, OutputReference stringOutputRef )
        {
            m_StringOutput = new StringOutput( this.NodeTree, nodeInstanceGuid, stringOutputId, GetDateTimeString, false, "Text" );
            m_StringOutput.InputReference = stringOutputRef;
            Outputs.Add( m_StringOutput );
        }

        /// <summary>
        /// DateTime.Now carries local kind, so the resulting string includes the local UTC offset.
        /// </summary>
        private string GetDateTimeString()
        {
            return XmlConvert.ToString( System.DateTime.Now );
        }
    }
}
