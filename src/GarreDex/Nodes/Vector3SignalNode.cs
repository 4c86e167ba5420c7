/*
 * Reads and writes a Vector3 signal that SignalsManager finds by GUID. The base constructor
 * receives the static type lists, each flow then Vector3. MakeIO then takes the slots Inputs and
 * Outputs already hold at those indices and wires them up. Firing the Set flow input copies the
 * Value input into the signal and continues the flow. The Value output reads the signal's current
 * value when it is read. Both constructors resolve the signal through FindSignal, which throws if
 * the GUID does not give a Vector3Signal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class Vector3SignalNode : NodeBase
    {
        public static string NODE_GUID => "aaf13584-50df-4144-938a-ba2e5d875908";
        public static string NODE_CLASS_NAME => "Vector3 Signal";

        public override System.Guid NodeClassGuid => Guid.Parse( NODE_GUID );

        public override string NodeClassName => NODE_CLASS_NAME;
        
        //==============================================================================
        public static bool IsSearchable => false;
        
        /// <summary>
        /// Shared by every instance and passed to the base constructor. This order fixes the slot
        /// indices MakeIO reads: 0 is flow, 1 is Vector3.
        /// </summary>
        private static List<NodeFactory.VarType> m_InputTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.Flow
            , NodeFactory.VarType.Vector3
        };
        
        /// <summary>
        /// Same order rule for outputs: index 0 is flow and index 1 is the Vector3 output.
        /// </summary>
        private static List<NodeFactory.VarType> m_OutputTypes = new List<NodeFactory.VarType>
        {
            NodeFactory.VarType.Flow
            , NodeFactory.VarType.Vector3
        };

        private InputBase m_FlowInput;
        private InputBase m_Vector3Input;
        
        private OutputBase m_FlowOutput;
        private Vector3Output m_Vector3Output;
        
        private System.Guid m_VarGuid = System.Guid.Empty;
        /// <summary>
        /// FindSignal caches the signal here. RunAction and GetValue use this cache, while Validate
        /// does a fresh lookup.
        /// </summary>
        private Vector3Signal m_Vector3Signal;

        public static List<NodeFactory.VarType> InputTypes => m_InputTypes;
        public static List<NodeFactory.VarType> OutputTypes => m_OutputTypes;
        
        //======================================================================================

        public Vector3SignalNode( NodeTree nodeTree, System.Guid varGuid ) : base
        (
            nodeTree
            , Guid.NewGuid()
            , null
            , m_InputTypes
            , m_OutputTypes
            , VarMode.notAVariable
        )
        {
            // Must be set before FindSignal, which looks the signal up by this field.
            m_VarGuid = varGuid;
            
            FindSignal();
        }
        
        //======================================================================================

        public Vector3SignalNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry ) : base
        (
            nodeTree
            , nodeFileEntry.Identity
            , nodeFileEntry
            , m_InputTypes
            , m_OutputTypes
            , VarMode.notAVariable
        )
        {
            // The signal GUID is text in the file's string list; with no string id a fixed zero
            // GUID is parsed, and FindSignal then throws unless a Vector3Signal exists for it.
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
                // Triggering the Set flow input calls RunAction.
                m_FlowInput.RunAction = RunAction;

                m_Vector3Input = Inputs[ 1 ];
                m_Vector3Input.DisplayName = "Value";
            }
            
            // Output
            {
                m_FlowOutput = Outputs[ 0 ];
                // The as cast yields null if slot 1 is not a Vector3Output, and the next line
                // would then throw NullReferenceException.
                m_Vector3Output = Outputs[ 1 ] as Vector3Output;
                m_Vector3Output.DisplayName = "Value";
                // The output gets its value from GetValue each time it is read, not from a stored
                // copy.
                m_Vector3Output.SetGetValueFunc( GetValue );
            }
        }

        //======================================================================================

        private void FindSignal()
        {
            m_Vector3Signal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as Vector3Signal;
            if ( m_Vector3Signal == null )
            {
                // Flagged invalid before throwing, so a caller that catches the exception still
                // sees an invalid node.
                m_IsValid = false;
                throw new Exception( $"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null." );
            }
        }
        
        //======================================================================================

        public override bool Validate()
        {
            var signal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as Vector3Signal;
            m_IsValid = ( signal != null );
            return m_IsValid;
        }

        //======================================================================================

        private void RunAction()
        {
            // The Value input is read at the moment Set fires. If no signal is cached, the ?.
            // skips the write, but Run still continues the flow.
            m_Vector3Signal?.ChangeValue( m_Vector3Input.GetVector3() );
            Run();
        }
        
        //======================================================================================

        private Vector3 GetValue()
        {
            if ( m_Vector3Signal == null )
            {
                // Logs and returns Vector3.zero instead of throwing, so readers still get a value
                // without a signal.
                Debug.LogError( $"m_Vector3Signal is null." );
                return Vector3.zero;
            }
            
            return m_Vector3Signal.Value;
        }

        //======================================================================================
    }
}
