/*
 * Node with a single flow output that fires whenever the TeleportSignal named by a GUID raises
 * OnValueChanged. The GUID and a hand setting are kept together in an ExtraData record, which is
 * read from JSON when the node is loaded. Each constructor subscribes through BindCallbacks and
 * throws if the GUID does not resolve to a TeleportSignal. DestroyNode and SetExtraData look the
 * signal up again to detach the handler.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using GarreDex.Nodes;
using GarreDex.Nodes.FileIO;
using GarreDex.Nodes.IO;
using GarreDex.Signals;

namespace GarreDex.Nodes
{
    public class TeleportSignalEventNode : NodeBase, INodeBase
    {
        public static string NODE_GUID => "484a39b2-b7ff-4901-8247-e9e34829f4de";
        public static string NODE_CLASS_NAME => "Teleport Signal Event";

        public override Guid NodeClassGuid => Guid.Parse(NODE_GUID);
        public override string NodeClassName => NODE_CLASS_NAME;
        public static bool IsSearchable => false;

        /// <summary>
        /// The input list is empty, so the node has no inputs and starts only from signal events.
        /// </summary>
        static List<NodeFactory.VarType> m_InputTypes;
        static List<NodeFactory.VarType> m_OutputTypes;

        OutputBase m_FlowOutput;

        /// <summary>
        /// Hold the last pair reported by the signal and are overwritten on each event.
        /// </summary>
        bool m_OldValue;
        bool m_NewValue;

        enum HandResponse { Both, Left, Right };
        /// <summary>
        /// Serialized form of the node's settings. Newtonsoft matches JSON fields to these member
        /// names, so renaming a member stops stored data from loading into it.
        /// </summary>
        class ExtraData
        {
            public Guid VarGuid;
            public HandResponse Response;
        }
        ExtraData m_ExtraData;

        static TeleportSignalEventNode()
        {
            m_InputTypes = new List<NodeFactory.VarType>();

            m_OutputTypes = new List<NodeFactory.VarType>()
            {
                NodeFactory.VarType.Flow,
            };
        }

        public static List<NodeFactory.VarType> InputTypes { get { return m_InputTypes; } }
        public static List<NodeFactory.VarType> OutputTypes { get { return m_OutputTypes; } }

        public TeleportSignalEventNode(NodeTree nodeTree, Guid varGuid) :
            base(
                  nodeTree,
                  Guid.NewGuid(),
                  null,
                  m_InputTypes,
                  m_OutputTypes,
                  VarMode.notAVariable)
        {
            m_ExtraData = new ExtraData()
            {
                VarGuid = varGuid
            };
            // Subscribes at construction; DestroyNode removes the handler.
            BindCallbacks();
        }

        public TeleportSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) :
            base(
                  nodeTree,
                  nodeFileEntry.Identity,
                  nodeFileEntry,
                  m_InputTypes,
                  m_OutputTypes,
                  VarMode.notAVariable)
        {
            // The stored string is JSON for ExtraData, holding both the GUID and the hand setting,
            // unlike the plain GUID text that the value nodes store.
            string extraDataString = (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : Guid.Empty.ToString();
            m_ExtraData = JsonConvert.DeserializeObject<ExtraData>(extraDataString);

            BindCallbacks();
        }

        protected override void MakeIO(NodeFileEntry nodeFileEntry = null)
        {
            m_FlowOutput = Outputs[0];
            m_FlowOutput.DisplayName = "On Teleport";
        }

        void BindCallbacks()
        {
            // The as cast treats a signal of another type the same as a missing one.
            TeleportSignal signal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as TeleportSignal;
            if (signal != null)
            {
                signal.OnValueChanged += OnValueChanged;
            }
            else
            {
                m_IsValid = false;
                throw new Exception($"SignalsManager.Instance.GetValueByGuid( {m_ExtraData.VarGuid} ) is null.");
            }
        }

        public override bool Validate()
        {
            TeleportSignal signal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as TeleportSignal;
            m_IsValid = signal != null;

            return m_IsValid;
        }

        public override void DestroyNode()
        {
            // Looks the signal up again by GUID instead of keeping a reference, and removes the
            // handler before the base teardown runs.
            var signal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as TeleportSignal;
            if (signal != null)
            {
                signal.OnValueChanged -= OnValueChanged;
            }
            base.DestroyNode();
        }

        void OnValueChanged(bool oldValue, bool newValue)
        {
            // Stored before Run so that anything reading them during the flow sees this event's
            // pair. For example, a change from false to true leaves m_OldValue false and
            // m_NewValue true.
            m_OldValue = oldValue;
            m_NewValue = newValue;

            Run();
        }

        bool GetOldValue()
        {
            return m_OldValue;
        }

        bool GetNewValue()
        {
            return m_NewValue;
        }

        /// <summary>
        /// Replaces the target GUID and hand setting and moves the subscription from the
        /// previously bound signal to the new one.
        /// </summary>
        public override void SetExtraData(string extraData)
        {
            // Detaches from the current signal first. This step is skipped when no settings exist
            // yet or when the old GUID no longer resolves.
            TeleportSignal oldSignal = (m_ExtraData != null) ? SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as TeleportSignal : null;
            if (oldSignal != null)
            {
                oldSignal.OnValueChanged -= OnValueChanged;
            }
            m_ExtraData = JsonConvert.DeserializeObject<ExtraData>(extraData);
            TeleportSignal newSignal = SignalsManager.Instance.GetValueByGuid(m_ExtraData.VarGuid) as TeleportSignal;
            if (newSignal != null)
            {
                newSignal.OnValueChanged += OnValueChanged;
            }
            // Unlike the constructors, a GUID that does not resolve does not throw here. It leaves
            // the node unsubscribed and marked invalid.
            m_IsValid = newSignal != null;
        }
    }
}
