/*
 * Holds the list of signals and answers lookups by id, name, name fragment and type flags.
 * SignalConnector resolves all its stored ids here through GetValueByGuid. SetSignals swaps in a
 * whole new list and resets each signal to its default value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarreDex.Signals
{
    public class SignalsManager : MonoBehaviour
    {
        public static SignalsManager Instance { get; private set; }

        private List<SignalBase> m_Signals = new List<SignalBase>();

        public List<SignalBase> Signals => m_Signals;

        private void Awake()
        {
            // Only the first manager to wake becomes Instance, and OnDestroy clears it only while
            // this manager still holds it.
            if (Instance == null)
                Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public void Add(SignalBase signal)
        {
            m_Signals.Add(signal);
        }

        public void Delete(SignalBase signal)
        {
            m_Signals.Remove(signal);
        }

        public void Delete(Guid id)
        {
            int index = m_Signals.FindIndex(x => x.Id == id);
            if (index != -1)
                m_Signals.RemoveAt(index);
        }

        public List<SignalBase> Search(string searchTerm)
        {
            // Returns a copy, so callers can change the result without touching m_Signals.
            if (string.IsNullOrEmpty(searchTerm))
                return new List<SignalBase>(m_Signals);

            // Lowercasing both the term and each name makes the match case-insensitive, so "Door"
            // finds "FrontDoorOpen".
            searchTerm = searchTerm.ToLower();

            return m_Signals.FindAll(x => x.Name.ToLower().Contains(searchTerm));
        }

        public SignalBase GetValueByGuid(Guid id)
        {
            return m_Signals.Find(x => x.Id == id);
        }

        public bool SignalNameExists(string name)
        {
            return m_Signals.Find(x => x.Name == name) != null;
        }

        public void SetSignals(List<SignalBase> signals)
        {
            if (signals == null)
                signals = new List<SignalBase>();

            // The list passed in is stored as is, not copied, so later changes the caller makes to
            // it change the manager's signals.
            m_Signals = signals;

            foreach (var signal in signals)
                signal.SetToDefaultValue();
        }

        public List<SignalBase> GetAllSignalsByTypes(SignalTypes types)
        {
            // types is a flag mask, so passing Int | Float returns every int and every float
            // signal.
            return m_Signals.Where(x => ((types & x.SignalType) != 0)).ToList();
        }

        /// <summary>
        /// Invoke an action on the start of the next frame.
        /// </summary>
        public void StartCoroutineActionAfterOneFrame(Action action)
        {
            StartCoroutine(InvokeActionAfterOneFrame(action));
        }

        private System.Collections.IEnumerator InvokeActionAfterOneFrame(Action action)
        {
            // Yielding null resumes the coroutine on the next frame, so the action runs one frame
            // after the call.
            yield return null;
            action?.Invoke();
        }
    }
}
