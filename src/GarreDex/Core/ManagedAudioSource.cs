/*
 * Wraps a Unity AudioSource and tracks its paused and stopped state next to it, together with a
 * multicast callback that fires on Stop. Play clears the stopped flag and the invoked flag. Stop
 * runs the callback and then marks the wrapper stopped. The invoked flag lets callers check
 * whether the stop callback has already run since the last Play.
 */
using UnityEngine;

namespace GarreDex.Core {
    public class ManagedAudioSource {
        public AudioSource Source { get { return m_Source; } }
        public bool IsPaused { get { return m_IsPaused; } }
        public bool IsStopped { get { return m_IsStopped; } }
        public bool OnStopActionHasBeenInvoked { get { return m_OnStopActionHasBeenInvoked; } }

        private AudioSource m_Source;
        
        private bool m_IsPaused = false;
        /// <summary>
        /// A new wrapper counts as stopped until Play is called.
        /// </summary>
        private bool m_IsStopped = true;

        private System.Action m_OnStopAction;
        private bool m_OnStopActionHasBeenInvoked = false; // helper var to prevent OnStop Action from being called repeatedly

        public ManagedAudioSource(AudioManager manager, AudioSource source) {
            m_Source = source;

            // A null manager is allowed; the wrapper still works but is not registered anywhere.
            if(manager != null) {
                manager.RegisterSource(this);
            }
        }

        public void Play() {
            // Every control method does nothing when no source was supplied, and the flags are
            // left unchanged.
            if(m_Source == null) {
                return;
            }

            m_Source.Play();
            m_IsPaused = false;
            m_IsStopped = false;
            m_OnStopActionHasBeenInvoked = false;
        }

        public void Stop() {
            if(m_Source == null) {
                return;
            }

            m_Source.Stop();
            // The callback runs before the flags are reset, so handlers still see the pre-stop
            // paused and stopped values.
            InvokeOnStopAction();
            m_IsPaused = false;
            m_IsStopped = true;
        }

        public void Pause() {
            if(m_Source == null) {
                return;
            }

            m_Source.Pause();
            m_IsPaused = true;
        }

        public void UnPause() {
            if(m_Source == null) {
                return;
            }

            m_Source.UnPause();
            m_IsPaused = false;
        }

        public void InvokeOnStopAction() {
            m_OnStopAction?.Invoke();
            m_OnStopActionHasBeenInvoked = true;
        }

        public void RegisterOnStoppedCallback(System.Action callback) {
            m_OnStopAction += callback;
        }

        public void DeregisterOnStoppedCallback(System.Action callback) {
            m_OnStopAction -= callback;
        }

        /// <summary>
        /// Marks the wrapper stopped or not without touching the source or firing the stop
        /// callback.
        /// </summary>
        public void SetIsStopped(bool isStopped) {
            m_IsStopped = isStopped;
        }
    }
}
