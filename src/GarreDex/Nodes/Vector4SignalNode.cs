/*
 * Reads and writes a Vector4 signal that SignalsManager finds by GUID, following the same pattern
 * as the Vector3 signal node. The base constructor receives flow-then-Vector4 type lists for both
 * inputs and outputs. MakeIO wires the slots at those indices. Firing the Set input writes the
 * Value input into the signal and runs the flow, and the Value output reads the signal live.
 * FindSignal runs in both constructors and throws when the GUID does not give a Vector4Signal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class Vector4SignalNode : NodeBase
    {
        public static string NODE_GUID => "78675dbd-2fd3-4fa5-8266-14dfa6630996";
        public static string NODE_CLASS_NAME => "Vector4 Signal";

        public override System.Guid NodeClassGuid => Guid.Parse( NODE_GUID );

        public override string NodeClassName => NODE_CLASS_NAME;
        
        //==============================================================================
        public static bool IsSearchable => false;
        
        /// <summary>
        /// Passed to the base constructor and shared by every instance. This order sets the indices
        /// MakeIO uses: 0 is flow, 1 is Vector4.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.Flow
            , NodeFactory.VarType.Vector4
        };
        
        /// <summary>
        /// Output slot order: index 0 is flow and index 1 is the Vector4 value.
        /// </summary>
        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.Flow
            , NodeFactory.VarType.Vector4
        };

        private InputBase m_FlowInput;
        private InputBase m_Vector4Input;
        
        private OutputBase m_FlowOutput;
        private Vector4Output m_Vector4Output;
        
        private System.Guid m_VarGuid = System.Guid.Empty;
        /// <summary>
        /// Set once by FindSignal and used by RunAction and GetValue. Validate does not use this
        /// cache.
        /// </summary>
        private Vector4Signal m_Vector4Signal;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;
        
        //======================================================================================

        public Vector4SignalNode( NodeTree nodeTree, System.Guid varGuid ) : base
        (
            nodeTree
            , Guid.NewGuid()
            , null
            , m_InputTypes
            , m_OutputTypes
            , VarMode.notAVariable
        )
        {
            // FindSignal reads this field, so it must be assigned before the call.
            m_VarGuid = varGuid;
            
            FindSignal();
        }
        
        //======================================================================================

        public Vector4SignalNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry ) : base
        (
            nodeTree
            , nodeFileEntry.Identity
            , nodeFileEntry
            , m_InputTypes
            , m_OutputTypes
            , VarMode.notAVariable
        )
        {
            // The GUID text comes from the file's string list; without a string id a fixed zero
            // GUID is parsed, and FindSignal throws unless a Vector4Signal is registered under it.
            System.Guid varGuid =
                ( nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID )
                    ? Guid.Parse( nodeFile.StringList[ nodeFileEntry.ExtraDataStringId ] )
                    : Guid.Parse( "00000000-0000-0000-0000-000000000000" );

            // Get the signal.
            m_VarGuid = varGuid;
            
            FindSignal();
        }

        //======================================================================================
        
        protected override void MakeIO( NodeFileEntry nodeFileEntry )
        {
            // Input
            {
                m_FlowInput = Inputs[ 0 ];
                m_FlowInput.DisplayName = "Set";
                // RunAction becomes the handler for the Set flow input.
                m_FlowInput.RunAction = RunAction;

                m_Vector4Input = Inputs[ 1 ];
                m_Vector4Input.DisplayName = "Value";
            }
            
            // Output
            {
                m_FlowOutput = Outputs[ 0 ];
                // If slot 1 is not a Vector4Output, the cast gives null and the following line
                // throws NullReferenceException.
                m_Vector4Output = Outputs[ 1 ] as Vector4Output;
                m_Vector4Output.DisplayName = "Value";
                // GetValue supplies the value on each read, so the output always reflects the
                // signal's current value.
                m_Vector4Output.SetGetValueFunc( GetValue );
            }
        }

        //======================================================================================

        private void FindSignal()
        {
            m_Vector4Signal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as Vector4Signal;
            if ( m_Vector4Signal == null )
            {
                // The invalid flag is set before the exception, so the node stays marked invalid
                // if a caller catches it.
                m_IsValid = false;
                throw new Exception( $"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null." );
            }
        }
        
        //======================================================================================

        public override bool Validate()
        {
            var signal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as Vector4Signal;
            m_IsValid = ( signal != null );
            return m_IsValid;
        }

        //======================================================================================

        private void RunAction()
        {
            // Takes the Value input at the moment Set fires; a null cache skips the write, but the
            // flow still continues through Run.
            m_Vector4Signal?.ChangeValue( m_Vector4Input.GetVector4() );
            Run();
        }
        
        //======================================================================================

        private Vector4 GetValue()
        {
            if ( m_Vector4Signal == null )
            {
                // Logs an error and returns Vector4.zero instead of throwing when no signal is
                // cached.
                Debug.LogError( $"m_Vector4Signal is null." );
                return Vector4.zero;
            }
            
            return m_Vector4Signal.Value;
        }

        //======================================================================================
    }
}
