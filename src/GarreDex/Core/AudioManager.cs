/*
 * Tracks registered managed audio sources. Once per frame it invokes a source's stop action when
 * its clip has ended without being paused or stopped, then marks the source stopped so the action
 * fires only once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarreDex.Core
{
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager Instance { get; private set; }

        private HashSet<ManagedAudioSource> m_AudioSources = new HashSet<ManagedAudioSource>();

        void Awake()
        {
            // Every Awake overwrites Instance, so with several managers the last one to wake
            // becomes Instance.
            Instance = this;
        }

        void Update()
        {
            foreach (var source in m_AudioSources)
            {
                if (!source.Source.isPlaying && !source.IsPaused && !source.IsStopped && !source.OnStopActionHasBeenInvoked)
                {
                    source.InvokeOnStopAction();
                    source.SetIsStopped(true);
                }
            }
        }

        public void RegisterSource(ManagedAudioSource audioSource)
        {
            m_AudioSources.Add(audioSource);
        }

        public void DeregisterSource(ManagedAudioSource removeSource)
        {
            // The removal inside the foreach is followed straight by return, so the enumerator is
            // never advanced after the set changes.
            foreach (var source in m_AudioSources)
            {
                if (source == removeSource)
                {
                    m_AudioSources.Remove(source);
                    return;
                }
            }

            // Reached when the source was never registered or was already removed.
            Debug.LogWarning("Couldn't Deregister Audio Source.");
        }
    }
}
