/*
 * Holds a Vector4 value and builds its own slots in Initialize, depending on IsSetter and
 * IsGetter, rather than passing type lists to the base. A setter gets one Vector4 input. A getter
 * gets one Vector4 output that stores the value itself. A new node uses literal mode with a zero
 * value and unconnected fresh ids. A loaded node takes its mode from the saved entry and, when it
 * is a getter, takes its value from the file's Vector4List, keyed by the output's id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;

namespace GarreDex.Nodes
{
    public class Vector4Node : NodeBase
    {
        public static string NODE_GUID => "75574241-e508-47ae-a01b-c32754925e52";
        public static string NODE_CLASS_NAME => "Vector4";

        public override System.Guid NodeClassGuid => Guid.Parse( NODE_GUID );

        public override string NodeClassName => NODE_CLASS_NAME;
        
        //==============================================================================
        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>
        {
        };
        
        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.Vector4
        };

        private Vector4Output m_Vector4Output;
        private InputBase m_Vector4Input;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;

        //======================================================================================

        public Vector4Node( NodeTree nodeTree, System.Guid nodeInstanceGuid ) : base
        (
            nodeTree
            , nodeInstanceGuid
        )
        {
            // The mode is assigned first; Initialize branches on IsSetter and IsGetter to decide
            // which slots to create.
            this.VariableMode = VarMode.literal;
            
            // Fresh ids and INVALID_GUID links for both slots; only the slots that IsSetter and
            // IsGetter allow are created.
            Initialize( nodeInstanceGuid, Vector4.zero
                , Guid.NewGuid(), NodeTree.INVALID_GUID
                , Guid.NewGuid(), NodeTree.INVALID_GUID );
        }

        //======================================================================================

        public Vector4Node( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry ) : base
        (
            nodeTree
            , nodeFileEntry.Identity
        )
        {
            // Set before building the arguments below, which test IsGetter and IsSetter.
            this.VariableMode = nodeFileEntry.VarMode;

            // A saved field is read only when its slot exists, so the entry needs Inputs[0] only
            // for a setter and Outputs[0] only for a getter. For example, a getter that is not a
            // setter passes INVALID_GUID for both input arguments and reads only Outputs[0].
            Initialize( nodeFileEntry.Identity
                , IsGetter
                    ? nodeFile.Vector4List[ nodeFileEntry.Outputs[ 0 ].Identity ]
                    : Vector4.zero
                , IsSetter
                    ? nodeFileEntry.Inputs[ 0 ].Identity
                    : NodeTree.INVALID_GUID
                , IsSetter
                    ? nodeFileEntry.Inputs[ 0 ].ConnectionGuid
                    : NodeTree.INVALID_GUID
                , IsGetter
                    ? nodeFileEntry.Outputs[ 0 ].Identity
                    : NodeTree.INVALID_GUID
                , IsGetter
                    ? nodeFileEntry.Outputs[ 0 ].ConnectionGuid
                    : NodeTree.INVALID_GUID
            );

            // Only the load path restores the group.
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        //======================================================================================

        private void Initialize( System.Guid nodeInstanceGuid, Vector4 vector4Value
            , System.Guid inputId, System.Guid inputRef
            , System.Guid outputId, System.Guid outputRef
        )
        {
            if ( IsSetter )
            {
                // Input
                m_Vector4Input = new InputBase
                (
                    NodeTree
                    , nodeInstanceGuid
                    , inputId
                    , "Vector4"
                    , NodeFactory.VarType.Vector4
                    , SYMBOL_CIRCLE_FILLED
                );
                // Id of the output this input is connected to, or INVALID_GUID for a new node.
                m_Vector4Input.OutputReference = inputRef;
                Inputs.Add( m_Vector4Input );
            }

            //====

            if ( IsGetter )
            {
                // Output
                m_Vector4Output = new Vector4Output
                (
                    NodeTree
                    , nodeInstanceGuid
                    , outputId
                    , null 
                    , true
                    , "Vector 4"
                );
                // The value lives on the output itself, since no getter function is supplied (null
                // above).
                m_Vector4Output.Vector4Value = vector4Value;
                
                m_Vector4Output.InputReference = outputRef;
                Outputs.Add( m_Vector4Output );    
            }
        }
        
        //======================
    }
}
