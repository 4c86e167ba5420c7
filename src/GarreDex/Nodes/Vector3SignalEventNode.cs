/*
 * Fires a flow output each time a Vector3 signal, looked up by GUID in SignalsManager, reports a
 * change, and exposes that change's old and new values as two Vector3 outputs. Both constructors,
 * the one for a new node and the one for a saved entry, go through MakeIO. MakeIO builds the
 * outputs in a fixed order (flow, old value, new value) and subscribes OnValueChanged to the
 * signal, throwing if no Vector3Signal is found. Each change event stores both values in fields
 * that the output getters read, then calls Run; DestroyNode removes the subscription.
 */
using System;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class Vector3SignalEventNode : NodeBase
    {
        public static string NODE_GUID => "e9e88a22-f47f-4ca0-8738-77851e6d96cb";
        public static string NODE_CLASS_NAME => "Vector3 Signal Event";

        /// <summary>
        /// Parses NODE_GUID again on every read.
        /// </summary>
        public override System.Guid NodeClassGuid => Guid.Parse( NODE_GUID );

        public override string NodeClassName => NODE_CLASS_NAME;
        
        //==============================================================================
        public static bool IsSearchable => false;
        
        private OutputBase m_FlowOutput;
        private Vector3Output m_OldValueOutput;
        private Vector3Output m_NewValueOutput;
        /// <summary>
        /// Values from the most recent change event; both stay at zero until the signal first
        /// fires.
        /// </summary>
        private Vector3 m_OldValue = Vector3.zero;
        private Vector3 m_NewValue = Vector3.zero;

        /// <summary>
        /// Kept so that Validate and DestroyNode can look the signal up again later.
        /// </summary>
        private System.Guid m_VarGuid = System.Guid.Empty;
        
        //======================================================================================
        
        public Vector3SignalEventNode( NodeTree nodeTree, System.Guid varGuid ) : base( nodeTree, Guid.NewGuid() )
        {
            // Get the signal.
            m_VarGuid = varGuid;
            
            // A new node gets fresh ids for all three outputs, each unconnected (INVALID_GUID).
            MakeIO( NodeInstanceGuid, varGuid
                , Guid.NewGuid(), NodeTree.INVALID_GUID
                , Guid.NewGuid(), NodeTree.INVALID_GUID
                , Guid.NewGuid(), NodeTree.INVALID_GUID );
        }

        //======================================================================================

        public Vector3SignalEventNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry ) : base(
            nodeTree, nodeFileEntry.Identity )
        {
            // The signal GUID is stored as text in the file's string list under ExtraDataStringId;
            // with no string id a fixed zero GUID is parsed instead. Guid.Parse throws
            // FormatException on malformed text.
            System.Guid varGuid =
                ( nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID )
                    ? Guid.Parse( nodeFile.StringList[ nodeFileEntry.ExtraDataStringId ] )
                    : Guid.Parse( "00000000-0000-0000-0000-000000000000" );

            // Get the signal.
            m_VarGuid = varGuid;
            
            // Outputs are read by position, so the saved entry must list flow, old value and new
            // value in the same order MakeIO adds them. An entry with fewer than three outputs
            // throws ArgumentOutOfRangeException.
            MakeIO( nodeFileEntry.Identity, varGuid
                , nodeFileEntry.Outputs[ 0 ].Identity, nodeFileEntry.Outputs[ 0 ].ConnectionGuid
                , nodeFileEntry.Outputs[ 1 ].Identity, nodeFileEntry.Outputs[ 1 ].ConnectionGuid
                , nodeFileEntry.Outputs[ 2 ].Identity, nodeFileEntry.Outputs[ 2 ].ConnectionGuid );

            // Only the load path restores the group; the first constructor leaves GroupGuid as the
            // base sets it.
            GroupGuid = nodeFileEntry.GroupGuid;
        }

        //======================================================================================

        private void MakeIO( System.Guid nodeInstanceGuid
            , System.Guid varGuid
            , System.Guid flowOutputId, System.Guid flowOutputRef
            , System.Guid oldValueOutputId, System.Guid oldValueOutputRef
            , System.Guid newValueOutputId, System.Guid newValueOutputRef )
        {
            // Output
            m_FlowOutput = new OutputBase
            (
                NodeTree
                , nodeInstanceGuid
                , flowOutputId
                , "On Value Changed"
                , NodeFactory.VarType.Flow
                , SYMBOL_FLOW
            );
            
            // Id of the connected input slot, or INVALID_GUID when nothing is connected.
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add( m_FlowOutput );

            //====

            m_OldValueOutput = new Vector3Output
            (
                NodeTree
                , nodeInstanceGuid
                , oldValueOutputId
                , GetOldValue
                , false
                , "Vector 3"
            );
            
            // GetOldValue reads m_OldValue at the time of the call, so readers always get the
            // latest change's old value, not a copy taken here.
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            // Each Outputs.Add here sets the slot index that the load constructor reads back (0
            // flow, 1 old, 2 new).
            Outputs.Add( m_OldValueOutput );
            
            //====

            m_NewValueOutput = new Vector3Output
            (
                NodeTree
                , nodeInstanceGuid
                , newValueOutputId
                , GetNewValue
                , false
                , "Vector 3"
            );
            
            // Same pattern as the old-value output, backed by m_NewValue through GetNewValue.
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add( m_NewValueOutput );
            
            //====
            
            var signal = SignalsManager.Instance.GetValueByGuid( varGuid ) as Vector3Signal;
            // The handler is attached here and detached in DestroyNode.
            if ( signal != null )
            {
                signal.OnValueChanged += OnValueChanged;
            }
            else
            {
                // The outputs are already added when this throws, so the node is flagged invalid
                // before the exception leaves the constructor.
                m_IsValid = false;
                throw new Exception( $"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null." );
            }
        }
        
        //======================================================================================
        
        public override bool Validate()
        {
            // Looks the signal up again rather than caching it, so the result reflects whether the
            // signal exists at the time of the call.
            var signal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as Vector3Signal;
            m_IsValid = ( signal != null );
            return m_IsValid;
        }

        public override void DestroyNode()
        {
            // If the signal can no longer be found, there is nothing to unsubscribe and only the
            // base cleanup runs.
            var signal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as Vector3Signal;
            if ( signal != null )
            {
                signal.OnValueChanged -= OnValueChanged;
            }
            base.DestroyNode();
        }

        //======================================================================================

        public void RunAction()
        {
            // Public way to continue the flow, the same Run call that a signal change triggers.
            Run();
        }

        //======================================================================================

        private Vector3 GetOldValue()
        {
            return m_OldValue;
        }

        //======================================================================================

        private Vector3 GetNewValue()
        {
            return m_NewValue;
        }

        //======================================================================================

        private void OnValueChanged( Vector3 oldValue, Vector3 newValue )
        {
            // Both values are stored before Run so that anything reading the old and new outputs
            // during the run sees this change. For example, a change from (0,0,0) to (1,2,3) makes
            // GetOldValue return (0,0,0) and GetNewValue return (1,2,3).
            m_OldValue = oldValue;
            m_NewValue = newValue;
            RunAction();
        }

        //======================================================================================
    }
}
