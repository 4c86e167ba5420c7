/*
 * Drives a looping AudioSource on the same GameObject from location ambient-audio settings. It
 * resolves the clip either from an asset GUID through the asset database or from a clip passed in
 * directly. The m_IsPlaying flag, set by Play and Stop, decides whether applying new settings
 * restarts playback, so a stopped component stays silent when its clip changes.
 */
using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;

using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AmbientAudioComponent : MonoBehaviour
{
    private IReferenceProvider m_ReferenceProvider;
    private AudioSource m_AudioSource;
    /// <summary>
    /// Starts true in Awake, so data applied before any Stop call begins playing at once.
    /// </summary>
    private bool m_IsPlaying;

    private void Awake()
    {
        m_AudioSource = GetComponent<AudioSource>();
        m_IsPlaying = true;
    }

    public void ApplyLocationAmbientAudioData(AmbientAudioData ambientAudioData)
    {
        if(ambientAudioData == null)
        {
            return;
        }

        // A string that is not a valid GUID makes Guid.Parse throw before the source is touched.
        System.Guid assetGuidGuid = System.Guid.Parse(ambientAudioData.AssetGuidString);
        Asset asset = ReferenceProvider.AssetDatabase.Search(assetGuidGuid);
        // Stopping before swapping the clip means a later Play starts the new clip from its
        // beginning.
        m_AudioSource.Stop();
        m_AudioSource.loop = true;
        m_AudioSource.volume = ambientAudioData.Volume;

        if(assetGuidGuid == System.Guid.Empty)
        {
            m_AudioSource.clip = null;
        }
        else
        {
            // If the lookup found nothing, the clip is cleared; a non-AudioClip
            // object leaves the clip null.
            m_AudioSource.clip = asset != null ? asset.GetObject() as AudioClip : null;
        }

        if (m_IsPlaying)
        {
            m_AudioSource.Play();
        }
    }

    public void ApplyLocationAmbientAudioData(AmbientAudioData ambientAudioData, AudioClip audioClip)
    {
        m_AudioSource.Stop();
        m_AudioSource.loop = true;
        m_AudioSource.volume = ambientAudioData.Volume;
        m_AudioSource.clip = audioClip;

        if (m_IsPlaying)
        {
            m_AudioSource.Play();
        }
    } 

    public void ApplyLocationAmbientAudioVolume(float volume)
    {
        if(m_AudioSource == null)
        {
            return;
        }

        m_AudioSource.volume = volume;
    } 

    public void Play()
    {
        if (m_AudioSource == null)
        {
            return;
        }
        m_IsPlaying = true;
        m_AudioSource.Play();
    }

    public void Stop()
    {
        if (m_AudioSource == null)
        {
            return;
        }
        m_IsPlaying = false;
        m_AudioSource.Stop();
    }

    private IReferenceProvider ReferenceProvider
    {
        get
        {
            // The lookup by GameObject name repeats on each access until it finds the object, then
            // the result is cached; if no such object exists the field stays null.
            if(m_ReferenceProvider == null)
            {
                GameObject referenceProviderGameObject = GameObject.Find("ReferenceProvider");

                if(referenceProviderGameObject != null)
                {
                    m_ReferenceProvider = referenceProviderGameObject.GetComponent<IReferenceProvider>();
                }

            }

            return m_ReferenceProvider;
        }
    }
}
