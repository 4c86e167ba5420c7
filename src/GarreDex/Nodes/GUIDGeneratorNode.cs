/*
 * Exposes a single text output whose value is a newly generated GUID string each time the output
 * is read. The new-node constructor gives the output a fresh identity, no connection and getter
 * mode. The file constructor restores the node's identity, variable mode and group, plus the first
 * saved output's identity and connection. Both constructors then build the output through MakeIO.
 */
using System;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

using InputReference = System.Guid;
using OutputReference = System.Guid;

namespace GarreDex.Nodes
{
    public class GUIDGeneratorNode : NodeBase
    {
        public static string NODE_GUID { get { return "b806533d-4afa-4063-8f5a-926a2f179fef"; } }
        public static string NODE_CLASS_NAME { get { return "Generate GUID"; } }

        public override Guid NodeClassGuid { get { return Guid.Parse( NODE_GUID ); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        private StringOutput m_StringOutput;

        public GUIDGeneratorNode( NodeTree nodeTree, Guid nodeInstanceGuid ) : base( nodeTree, nodeInstanceGuid )
        {
            VariableMode = VarMode.getter;
            MakeIO( nodeInstanceGuid 
                , Guid.NewGuid() 
                , NodeTree.INVALID_GUID
                );
        }

        public GUIDGeneratorNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry ) : base( nodeTree, nodeFileEntry.Identity )
        {
            VariableMode = nodeFileEntry.VarMode;
            MakeIO( nodeFileEntry.Identity
                , nodeFileEntry.Outputs[0].Identity
                , nodeFileEntry.Outputs[0].ConnectionGuid
                );
            GroupGuid=nodeFileEntry.GroupGuid;
        }

        /// <summary>
        /// Wires GenerateGUID in as the output's value function, so no GUID is stored on the node
        /// itself.
        /// </summary>
        private void MakeIO( Guid nodeInstanceGuid, Guid outputId, OutputReference outputRef )
        {
            m_StringOutput = new StringOutput( this.NodeTree, nodeInstanceGuid, outputId, GenerateGUID, false, "Text" );
            m_StringOutput.DisplayName="GUID";

            m_StringOutput.InputReference = outputRef;

            Outputs.Add( m_StringOutput );
        }

        /// <summary>
        /// Guid.NewGuid runs on every call, so two reads give different values, each in the
        /// 36-character hyphenated form.
        /// </summary>
        private string GenerateGUID()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
