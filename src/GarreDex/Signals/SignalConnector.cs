/*
 * Connects a component to signals held by SignalsManager in two directions. Incoming signal ids
 * are subscribed so that their value changes are raised again on this connector's typed Incoming
 * events, and outgoing ids are resolved into per-type lists that the Set methods write into. Only
 * the allowed type flags and the two id sets are serialized. The resolved lists, subscriptions and
 * setup flag are rebuilt by Setup, which must run after SignalsManager.Instance holds the signals,
 * because every id is resolved through GetValueByGuid. The Add and Remove methods keep the id sets
 * and the live lists or subscriptions in step.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Components;
using Newtonsoft.Json;
using UnityEngine;

namespace GarreDex.Signals
{
    [System.Serializable]
    public class SignalConnector
    {
        /// <summary>
        /// Bit flags for which signal types may connect in each direction. They are fixed by the
        /// constructor or read from JSON, and are only exposed through the properties below.
        /// </summary>
        [JsonProperty("AllowedIncomingTypes")] private SignalTypes m_AllowedIncomingTypes;
        [JsonProperty("AllowedOutgoingTypes")] private SignalTypes m_AllowedOutgoingTypes;

        /// <summary>
        /// Ids are kept as Guid.ToString text so they persist as JSON strings, and the set rejects
        /// a repeated id. Setup parses them back with Guid.Parse, which throws on a malformed
        /// entry.
        /// </summary>
        [JsonProperty("IncomingSignalGuids")] private HashSet<string> m_IncomingSignalGuids = new HashSet<string>();
        [JsonProperty("OutgoingSignalGuids")] private HashSet<string> m_OutgoingSignalGuids = new HashSet<string>();

        /// <summary>
        /// Not serialized, so a freshly deserialized connector reports false until Setup runs.
        /// </summary>
        [JsonIgnore] private bool m_HasBeenSetup;

        /// <summary>
        /// These return the live sets, so any change a caller makes to them skips the subscribe and
        /// resolve steps in Add and Remove.
        /// </summary>
        [JsonIgnore] public HashSet<string> IncomingSignalGuids => m_IncomingSignalGuids;
        [JsonIgnore] public HashSet<string> OutgoingSignalGuids => m_OutgoingSignalGuids;

        [JsonIgnore] public SignalTypes AllowedIncomingTypes => m_AllowedIncomingTypes;
        [JsonIgnore] public SignalTypes AllowedOutgoingTypes => m_AllowedOutgoingTypes;
        [JsonIgnore] public bool HasBeenSetup => m_HasBeenSetup;

        /// <summary>
        /// Resolved outgoing signals, one list per value type, filled only by
        /// AddOutgoingSignalFromGuid. The lists are private without JsonProperty, so Json.NET
        /// leaves them out and SetupOutgoing rebuilds them.
        /// </summary>
        private List<BoolSignal> m_OutgoingBooleanSignals = new List<BoolSignal>();
        private List<IntSignal> m_OutgoingIntSignals = new List<IntSignal>();
        private List<FloatSignal> m_OutgoingFloatSignals = new List<FloatSignal>();
        private List<StringSignal> m_OutgoingStringSignals = new List<StringSignal>();
        private List<ObjectSignal> m_OutgoingObjectSignals = new List<ObjectSignal>();
        private List<Vector2Signal> m_OutgoingVector2Signals = new List<Vector2Signal>();
        private List<Vector3Signal> m_OutgoingVector3Signals = new List<Vector3Signal>();
        private List<Vector4Signal> m_OutgoingVector4Signals = new List<Vector4Signal>();
        private List<ColorSignal> m_OutgoingColorSignals = new List<ColorSignal>();

        /// <summary>
        /// Each event is raised with (oldValue, newValue) by the matching Invoke method whenever
        /// any subscribed incoming signal of that type changes. Several incoming signals of one
        /// type therefore all feed the same event.
        /// </summary>
        public event Action<bool, bool> IncomingBoolActions;
        public event Action<int, int> IncomingIntActions;
        public event Action<float, float> IncomingFloatActions;
        public event Action<string, string> IncomingStringActions;
        public event Action<ObjectIdentifierData, ObjectIdentifierData> IncomingObjectActions;
        public event Action<Vector2, Vector2> IncomingVector2Actions;
        public event Action<Vector3, Vector3> IncomingVector3Actions;
        public event Action<Vector4, Vector4> IncomingVector4Actions;
        public event Action<Color, Color> IncomingColorActions;

        /// <summary>
        /// Json.NET uses this constructor when deserializing; the allowed types then come from the
        /// JSON fields.
        /// </summary>
        public SignalConnector() { }
        public SignalConnector(SignalTypes incomingTypes, SignalTypes outgoingTypes)
        {
            m_AllowedIncomingTypes = incomingTypes;
            m_AllowedOutgoingTypes = outgoingTypes;
        }

        public void Setup()
        {
            // Incoming is wired first. It clears nothing, but it relies on -= before += so that
            // calling Setup again does not subscribe twice.
            SetupIncoming();
            // The outgoing lists are cleared and refilled, so repeated Setup calls neither
            // duplicate entries nor keep signals that are no longer in SignalsManager.
            SetupOutgoing();
            m_HasBeenSetup = true;
        }

        /// <summary>
        /// Sets boolean value on all actions subscribed to AllowedTypes.Boolean.
        /// </summary>
        public void SetBool(bool value, bool setAll = true)
        {
            foreach (var signal in m_OutgoingBooleanSignals)
                signal.ChangeValue(value);

            // With setAll the value also goes to the int, float and string signals, passing setAll
            // false so they do not convert back. SetBool(true) sends 1, 1.0f and "True".
            if (setAll)
            {
                SetInt(value ? 1 : 0, false);
                SetFloat(value ? 1.0f : 0.0f, false);
                SetString(value.ToString(), false);
            }
        }

        /// <summary>
        /// Sets int value on all actions subscribed to AllowedTypes.Int.
        /// </summary>
        public void SetInt(int value, bool setAll = true)
        {
            foreach (var signal in m_OutgoingIntSignals)
                signal.ChangeValue(value);

            if (setAll)
            {
                // Only exactly 1 counts as true. SetInt(1) sends true, 1.0f and "1", while
                // SetInt(2) sends false, 2.0f and "2".
                SetBool(value == 1, false);
                SetFloat(value, false);
                SetString(value.ToString(), false);
            }
        }

        /// <summary>
        /// Sets float value on all actions subscribed to AllowedTypes.Float.
        /// </summary>
        public void SetFloat(float value, bool setAll = true)
        {
            foreach (var signal in m_OutgoingFloatSignals)
                signal.ChangeValue(value);

            if (setAll)
            {
                // Bool is true only for exactly 1.0f, and the int cast truncates toward zero.
                // SetFloat(2.7f) sends false, 2 and the current-culture text of 2.7.
                SetBool(value == 1.0f, false);
                SetInt((int)value, false);
                SetString(value.ToString(), false);
            }
        }

        /// <summary>
        /// Sets string value on all subscribed signals.
        /// </summary>
        public void SetString(string value, bool setAll = true)
        {
            foreach (var signal in m_OutgoingStringSignals)
                signal.ChangeValue(value);

            if (setAll)
            {
                // Each parse is tried on its own, and only the ones that succeed pass the value
                // on. "True" reaches only bool signals, and "1" reaches int and float signals but
                // not bool. "2.5" reaches only float signals under a culture whose decimal
                // separator is a period. Text that parses as none of these reaches only string
                // signals.
                if (bool.TryParse(value, out bool boolValue))
                    SetBool(boolValue, false);
                if (int.TryParse(value, out int intValue))
                    SetInt(intValue, false);
                if (float.TryParse(value, out float floatValue))
                    SetFloat(floatValue, false);
            }
        }

        /// <summary>
        /// Sets object value on all actions subscribed to AllowedTypes.Object.
        /// </summary>
        public void SetObject(ObjectIdentifierData obj)
        {
            // Unlike the four setters above, this one and the vector and color setters have no
            // setAll conversion, so only signals of exactly that type receive the value.
            foreach (var signal in m_OutgoingObjectSignals)
                signal.ChangeValue(obj);
        }

        /// <summary>
        /// Sets Vector2 value on all actions subscribed to AllowedTypes.Vector2.
        /// </summary>
        public void SetVector2(Vector2 value)
        {
            foreach (var signal in m_OutgoingVector2Signals)
                signal.ChangeValue(value);
        }

        /// <summary>
        /// Sets Vector3 value on all actions subscribed to AllowedTypes.Vector3.
        /// </summary>
        public void SetVector3(Vector3 value)
        {
            foreach (var signal in m_OutgoingVector3Signals)
                signal.ChangeValue(value);
        }

        /// <summary>
        /// Sets Vector4 value on all actions subscribed to AllowedTypes.Vector4.
        /// </summary>
        public void SetVector4(Vector4 value)
        {
            foreach (var signal in m_OutgoingVector4Signals)
                signal.ChangeValue(value);
        }

        /// <summary>
        /// Sets Color value on all actions subscribed to AllowedTypes.Color.
        /// </summary>
        public void SetColor(Color value)
        {
            foreach (var signal in m_OutgoingColorSignals)
                signal.ChangeValue(value);
        }

        public void AddIncoming(Guid id)
        {
            string idString = id.ToString();

            // A repeated id returns early, so the signal is never subscribed twice through this
            // path.
            if (m_IncomingSignalGuids.Contains(idString))
                return;

            m_IncomingSignalGuids.Add(idString);
            // An id that resolves to no signal yet is still recorded, and a later Setup will
            // subscribe it.
            AddIncomingSignalFromGuid(id);
        }

        public void AddOutgoing(Guid id)
        {
            string idString = id.ToString();

            if (m_OutgoingSignalGuids.Contains(idString))
                return;

            m_OutgoingSignalGuids.Add(idString);
            // As with incoming ids, an id that does not resolve stays in the set and is resolved
            // again on the next Setup.
            AddOutgoingSignalFromGuid(id);
        }

        public void RemoveIncoming(Guid id)
        {
            string idString = id.ToString();
            // Removing an absent id leaves the set unchanged.
            m_IncomingSignalGuids.Remove(idString);
            // Detaching works only while the signal is still in SignalsManager. Once it has been
            // deleted there, the lookup returns null and no handler is removed.
            RemoveIncomingSignalFromGuid(id);
        }

        public void RemoveOutgoing(Guid id)
        {
            string idString = id.ToString();
            m_OutgoingSignalGuids.Remove(idString);
            // The signal is looked up through SignalsManager, so it must still be registered there
            // for its list entry to be removed.
            RemoveOutgoingSignalFromGuid(id);
        }

        /// <summary>
        /// Returns true as soon as one stored id parses and resolves to a signal currently in
        /// SignalsManager. Stale or malformed ids are skipped rather than throwing.
        /// </summary>
        public bool IsConnectedToValidIncomingSignal()
        {
            if (m_IncomingSignalGuids.Count == 0) return false;

            foreach (string guidString in m_IncomingSignalGuids)
            {
                if (Guid.TryParse(guidString, out Guid guid))
                {
                    if (SignalsManager.Instance.GetValueByGuid(guid) != null)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same test as the incoming check to the outgoing ids.
        /// </summary>
        public bool IsConnectedToValidOutgoingSignal()
        {
            if (m_OutgoingSignalGuids.Count == 0) return false;

            foreach (string guidString in m_OutgoingSignalGuids)
            {
                if (Guid.TryParse(guidString, out Guid guid))
                {
                    if (SignalsManager.Instance.GetValueByGuid(guid) != null)
                        return true;
                }
            }

            return false;
        }

        private void SetupIncoming()
        {
            foreach (var id in m_IncomingSignalGuids)
                AddIncomingSignalFromGuid(Guid.Parse(id));
        }

        private void SetupOutgoing()
        {
            m_OutgoingBooleanSignals.Clear();
            m_OutgoingIntSignals.Clear();
            m_OutgoingFloatSignals.Clear();
            m_OutgoingStringSignals.Clear();
            m_OutgoingObjectSignals.Clear();
            m_OutgoingVector2Signals.Clear();
            m_OutgoingVector3Signals.Clear();
            m_OutgoingVector4Signals.Clear();
            m_OutgoingColorSignals.Clear();

            foreach (var id in m_OutgoingSignalGuids)
                AddOutgoingSignalFromGuid(Guid.Parse(id));
        }

        /// <summary>
        /// Dispatches on SignalType and casts to the matching class, so a signal whose runtime
        /// class does not match its SignalType throws InvalidCastException. SignalType values with
        /// no case here are ignored.
        /// </summary>
        private void AddOutgoingSignalFromGuid(Guid id)
        {
            SignalBase signalToAdd = SignalsManager.Instance.GetValueByGuid(id);

            if (signalToAdd != null)
            {
                switch (signalToAdd.SignalType)
                {
                    case SignalTypes.Boolean:
                        m_OutgoingBooleanSignals.Add((BoolSignal)signalToAdd);
                        break;
                    case SignalTypes.Int:
                        m_OutgoingIntSignals.Add((IntSignal)signalToAdd);
                        break;
                    case SignalTypes.Float:
                        m_OutgoingFloatSignals.Add((FloatSignal)signalToAdd);
                        break;
                    case SignalTypes.String:
                        m_OutgoingStringSignals.Add((StringSignal)signalToAdd);
                        break;
                    case SignalTypes.Object:
                        m_OutgoingObjectSignals.Add((ObjectSignal)signalToAdd);
                        break;
                    case SignalTypes.Vector2:
                        m_OutgoingVector2Signals.Add((Vector2Signal)signalToAdd);
                        break;
                    case SignalTypes.Vector3:
                        m_OutgoingVector3Signals.Add((Vector3Signal)signalToAdd);
                        break;
                    case SignalTypes.Vector4:
                        m_OutgoingVector4Signals.Add((Vector4Signal)signalToAdd);
                        break;
                    case SignalTypes.Color:
                        m_OutgoingColorSignals.Add((ColorSignal)signalToAdd);
                        break;
                }
            }
        }

        private void RemoveOutgoingSignalFromGuid(Guid id)
        {
            SignalBase signalToRemove = SignalsManager.Instance.GetValueByGuid(id);

            // Using as on every list avoids a switch, because the non-matching types become null.
            // List.Remove drops only the first match, which is enough since AddOutgoing refuses
            // repeated ids.
            m_OutgoingBooleanSignals.Remove(signalToRemove as BoolSignal);
            m_OutgoingIntSignals.Remove(signalToRemove as IntSignal);
            m_OutgoingFloatSignals.Remove(signalToRemove as FloatSignal);
            m_OutgoingStringSignals.Remove(signalToRemove as StringSignal);
            m_OutgoingObjectSignals.Remove(signalToRemove as ObjectSignal);
            m_OutgoingVector2Signals.Remove(signalToRemove as Vector2Signal);
            m_OutgoingVector3Signals.Remove(signalToRemove as Vector3Signal);
            m_OutgoingVector4Signals.Remove(signalToRemove as Vector4Signal);
            m_OutgoingColorSignals.Remove(signalToRemove as ColorSignal);
        }

        /// <summary>
        /// Mirrors the outgoing dispatch, but attaches this connector's Invoke method to the
        /// signal's OnValueChanged instead of storing the signal.
        /// </summary>
        private void AddIncomingSignalFromGuid(Guid id)
        {
            SignalBase signalToAdd = SignalsManager.Instance.GetValueByGuid(id);

            if (signalToAdd != null)
            {
                switch (signalToAdd.SignalType)
                {
                    case SignalTypes.Boolean:
                        var boolSignal = ((BoolSignal)signalToAdd);
                        // Detaching first keeps at most one copy of this handler on the signal,
                        // since both Setup and AddIncoming can reach the same id.
                        boolSignal.OnValueChanged -= InvokeBoolActions;
                        boolSignal.OnValueChanged += InvokeBoolActions;
                        break;
                    case SignalTypes.Int:
                        var intSignal = ((IntSignal)signalToAdd);
                        intSignal.OnValueChanged -= InvokeIntActions;
                        intSignal.OnValueChanged += InvokeIntActions;
                        break;
                    case SignalTypes.Float:
                        var floatSignal = ((FloatSignal)signalToAdd);
                        floatSignal.OnValueChanged -= InvokeFloatActions;
                        floatSignal.OnValueChanged += InvokeFloatActions;
                        break;
                    case SignalTypes.String:
                        var stringSignal = ((StringSignal)signalToAdd);
                        stringSignal.OnValueChanged -= InvokeStringActions;
                        stringSignal.OnValueChanged += InvokeStringActions;
                        break;
                    case SignalTypes.Object:
                        var objectSignal = ((ObjectSignal)signalToAdd);
                        objectSignal.OnValueChanged -= InvokeObjectActions;
                        objectSignal.OnValueChanged += InvokeObjectActions;
                        break;
                    case SignalTypes.Vector2:
                        var vector2Signal = ((Vector2Signal)signalToAdd);
                        vector2Signal.OnValueChanged -= InvokeVector2Actions;
                        vector2Signal.OnValueChanged += InvokeVector2Actions;
                        break;
                    case SignalTypes.Vector3:
                        var vector3Signal = ((Vector3Signal)signalToAdd);
                        vector3Signal.OnValueChanged -= InvokeVector3Actions;
                        vector3Signal.OnValueChanged += InvokeVector3Actions;
                        break;
                    case SignalTypes.Vector4:
                        var vector4Signal = ((Vector4Signal)signalToAdd);
                        vector4Signal.OnValueChanged -= InvokeVector4Actions;
                        vector4Signal.OnValueChanged += InvokeVector4Actions;
                        break;
                    case SignalTypes.Color:
                        var colorSignal = ((ColorSignal)signalToAdd);
                        colorSignal.OnValueChanged -= InvokeColorActions;
                        colorSignal.OnValueChanged += InvokeColorActions;
                        break;
                }
            }
        }

        /// <summary>
        /// Detaching a handler that was never attached leaves a C# event unchanged, so this can run
        /// for an id that was never subscribed.
        /// </summary>
        private void RemoveIncomingSignalFromGuid(Guid id)
        {
            SignalBase signalToAdd = SignalsManager.Instance.GetValueByGuid(id);

            if (signalToAdd != null)
            {
                switch (signalToAdd.SignalType)
                {
                    case SignalTypes.Boolean:
                        ((BoolSignal)signalToAdd).OnValueChanged -= InvokeBoolActions;
                        break;
                    case SignalTypes.Int:
                        ((IntSignal)signalToAdd).OnValueChanged -= InvokeIntActions;
                        break;
                    case SignalTypes.Float:
                        ((FloatSignal)signalToAdd).OnValueChanged -= InvokeFloatActions;
                        break;
                    case SignalTypes.String:
                        ((StringSignal)signalToAdd).OnValueChanged -= InvokeStringActions;
                        break;
                    case SignalTypes.Object:
                        ((ObjectSignal)signalToAdd).OnValueChanged -= InvokeObjectActions;
                        break;
                    case SignalTypes.Vector2:
                        ((Vector2Signal)signalToAdd).OnValueChanged -= InvokeVector2Actions;
                        break;
                    case SignalTypes.Vector3:
                        ((Vector3Signal)signalToAdd).OnValueChanged -= InvokeVector3Actions;
                        break;
                    case SignalTypes.Vector4:
                        ((Vector4Signal)signalToAdd).OnValueChanged -= InvokeVector4Actions;
                        break;
                    case SignalTypes.Color:
                        ((ColorSignal)signalToAdd).OnValueChanged -= InvokeColorActions;
                        break;
                }
            }
        }

        #region Invokers

        /// <summary>
        /// These named methods give each signal a delegate made of this connector and a fixed
        /// method, so the -= calls can match what += attached. Outside code listens on the Incoming
        /// events, so listeners can change without rewiring the signals, and ?.Invoke skips the
        /// call when nobody listens.
        /// </summary>
        private void InvokeBoolActions(bool oldValue, bool newValue)
        {
            IncomingBoolActions?.Invoke(oldValue, newValue);
        }

        private void InvokeIntActions(int oldValue, int newValue)
        {
            IncomingIntActions?.Invoke(oldValue, newValue);
        }

        private void InvokeFloatActions(float oldValue, float newValue)
        {
            IncomingFloatActions?.Invoke(oldValue, newValue);
        }

        private void InvokeStringActions(string oldValue, string newValue)
        {
            IncomingStringActions?.Invoke(oldValue, newValue);
        }

        private void InvokeObjectActions(ObjectIdentifierData oldValue, ObjectIdentifierData newValue)
        {
            IncomingObjectActions?.Invoke(oldValue, newValue);
        }

        private void InvokeVector2Actions(Vector2 oldValue, Vector2 newValue)
        {
            IncomingVector2Actions?.Invoke(oldValue, newValue);
        }

        private void InvokeVector3Actions(Vector3 oldValue, Vector3 newValue)
        {
            IncomingVector3Actions?.Invoke(oldValue, newValue);
        }

        private void InvokeVector4Actions(Vector4 oldValue, Vector4 newValue)
        {
            IncomingVector4Actions?.Invoke(oldValue, newValue);
        }

        private void InvokeColorActions(Color oldValue, Color newValue)
        {
            IncomingColorActions?.Invoke(oldValue, newValue);
        }

        #endregion
    }
}
