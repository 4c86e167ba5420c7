/*
 * Binds a graph node to one Vector4 signal found by guid through SignalsManager, and turns each
 * change of that signal into a call to Run. Both constructors set m_VarGuid and then call MakeIO.
 * MakeIO builds the three outputs and then subscribes OnValueChanged to the signal, throwing if no
 * Vector4 signal is found. The loading constructor takes output identities and connections from a
 * saved entry, while the other constructor makes new ones. OnValueChanged writes m_OldValue and
 * m_NewValue, which the value outputs read through their getters. Validate and DestroyNode each
 * look the signal up again by m_VarGuid instead of keeping a reference.
 */
using System;
using UnityEngine;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    /// <summary>
    /// Fires its flow output whenever the bound Vector4 signal changes, exposing the old and new
    /// values as outputs. Its three outputs are flow, old value, new value, in that order.
    /// </summary>
    public class Vector4SignalEventNode : NodeBase
    {
        /// <summary>
        /// NodeClassGuid parses this text on every access, so it must stay valid guid text or that
        /// property throws.
        /// </summary>
        public static string NODE_GUID => "f1e3a42c-8f25-49ba-ac5b-2e3db2d416b8";
        public static string NODE_CLASS_NAME => "Vector4 Signal Event";

        public override System.Guid NodeClassGuid => Guid.Parse( NODE_GUID );

        public override string NodeClassName => NODE_CLASS_NAME;
        
        //==============================================================================
        public static bool IsSearchable => false;
        
        private OutputBase m_FlowOutput;
        private Vector4Output m_OldValueOutput;
        private Vector4Output m_NewValueOutput;
        private Vector4 m_OldValue = Vector4.zero;
        private Vector4 m_NewValue = Vector4.zero;

        private System.Guid m_VarGuid = System.Guid.Empty;
        
        //======================================================================================
        
        public Vector4SignalEventNode( NodeTree nodeTree, System.Guid varGuid ) : base( nodeTree, Guid.NewGuid() )
        {
            // Get the signal.
            m_VarGuid = varGuid;
            
            // Gives the three outputs new identities, each with NodeTree.INVALID_GUID as its input
            // reference.
            MakeIO( NodeInstanceGuid, varGuid
                , Guid.NewGuid(), NodeTree.INVALID_GUID
                , Guid.NewGuid(), NodeTree.INVALID_GUID
                , Guid.NewGuid(), NodeTree.INVALID_GUID );
        }

        //======================================================================================

        public Vector4SignalEventNode( NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry ) : base(
            nodeTree, nodeFileEntry.Identity )
        {
            // Without a string entry, the empty guid is used, which finds no signal, so MakeIO
            // throws.
            System.Guid varGuid =
                ( nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID )
                    ? Guid.Parse( nodeFile.StringList[ nodeFileEntry.ExtraDataStringId ] )
                    : Guid.Parse( "00000000-0000-0000-0000-000000000000" );

            // Get the signal.
            m_VarGuid = varGuid;
            
            // Saved outputs must be in the order flow, old, new, as MakeIO builds them.
            MakeIO( nodeFileEntry.Identity, varGuid
                , nodeFileEntry.Outputs[ 0 ].Identity, nodeFileEntry.Outputs[ 0 ].ConnectionGuid
                , nodeFileEntry.Outputs[ 1 ].Identity, nodeFileEntry.Outputs[ 1 ].ConnectionGuid
                , nodeFileEntry.Outputs[ 2 ].Identity, nodeFileEntry.Outputs[ 2 ].ConnectionGuid );

            // Assigned only after MakeIO returns, so a missing signal leaves the group unset.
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
            
            // Takes the saved reference on load, or INVALID_GUID for a new node.
            m_FlowOutput.InputReference = flowOutputRef;
            // Added before the value outputs, keeping the flow, old, new order that the loading
            // constructor reads by index.
            Outputs.Add( m_FlowOutput );

            //====

            m_OldValueOutput = new Vector4Output
            (
                NodeTree
                , nodeInstanceGuid
                , oldValueOutputId
                , GetOldValue
                , false
                , "Vector 4"
            );
            
            // The value outputs read the last event's values and are zero until the first change.
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            // Added second, matching Outputs[1] in the loading constructor.
            Outputs.Add( m_OldValueOutput );
            
            //====

            m_NewValueOutput = new Vector4Output
            (
                NodeTree
                , nodeInstanceGuid
                , newValueOutputId
                , GetNewValue
                , false
                , "Vector 4"
            );
            
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            // Added third, matching Outputs[2] in the loading constructor.
            Outputs.Add( m_NewValueOutput );
            
            //====
            
            var signal = SignalsManager.Instance.GetValueByGuid( varGuid ) as Vector4Signal;
            // The as cast gives null both when the lookup returns null and when it returns a
            // signal of another type, and either case takes the throwing branch.
            if ( signal != null )
            {
                // Subscribed for the node's lifetime; DestroyNode unsubscribes.
                signal.OnValueChanged += OnValueChanged;
            }
            else
            {
                // The outputs are already added when this throws.
                m_IsValid = false;
                // Both constructors set m_VarGuid before calling MakeIO, so the message names the
                // guid that was looked up.
                throw new Exception( $"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null." );
            }
        }
        
        //======================================================================================
        
        public override bool Validate()
        {
            // A fresh lookup, so a signal deleted after construction is caught here.
            var signal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as Vector4Signal;
            // Can also turn a node that was invalid back to valid once a matching signal exists
            // again.
            m_IsValid = ( signal != null );
            return m_IsValid;
        }

        /// <summary>
        /// If the signal can no longer be found, no handler is removed, but the base cleanup still
        /// runs.
        /// </summary>
        public override void DestroyNode()
        {
            var signal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as Vector4Signal;
            if ( signal != null )
            {
                signal.OnValueChanged -= OnValueChanged;
            }
            base.DestroyNode();
        }

        //======================================================================================

        public void RunAction()
        {
            // Reached from OnValueChanged during a signal notification, and callable directly.
            Run();
        }

        //======================================================================================

        private Vector4 GetOldValue()
        {
            // Returns the stored copy instead of querying the signal, so it reflects only changes
            // delivered through OnValueChanged.
            return m_OldValue;
        }

        //======================================================================================

        private Vector4 GetNewValue()
        {
            return m_NewValue;
        }

        //======================================================================================

        private void OnValueChanged( Vector4 oldValue, Vector4 newValue )
        {
            // Stored before Run so downstream reads during this pulse get the current pair.
            m_OldValue = oldValue;
            // For example, a change from (0,0,0,0) to (1,2,3,4) makes GetOldValue return (0,0,0,0)
            // and GetNewValue return (1,2,3,4) until the next event.
            m_NewValue = newValue;
            // Runs inside the signal's change notification, before the signal's OnValueChanged
            // invocation returns.
            RunAction();
        }

        //======================================================================================
    }
}
