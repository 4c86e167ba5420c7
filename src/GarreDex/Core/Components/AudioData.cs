/*
 * Wraps a Unity AudioSource as a serializable data component. Its settings live in a nested Data
 * object that GetData and SetData exchange, and AfterDeserialization pushes them onto the source
 * and subscribes private handlers to the play, stop, pause, play-stop and volume signal
 * connectors. Once RegisterOnStoppedCallback has created a ManagedAudioSource, the public Play,
 * Stop and Pause go through it; until then they use the AudioSource directly. Update polls the
 * source every frame and reports its playing state on the is-playing connector only when that
 * state changes. SetAsset resolves the clip from an asset guid and reapplies volume and looping,
 * and Refresh calls it again when the referenced asset changes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Gizmos;
using GarreDex.Signals;

namespace GarreDex.Core.Components
{
    public class AudioData : DataComponentBase
    {
        /// <summary>
        /// Serialized settings of the component. Each connector is built from a pair of signal
        /// types; only the is-playing connector sets its second type, which matches its use for
        /// sending values through SetBool.
        /// </summary>
        public class Data : DataComponentBase.DataBase
        {
            [JsonProperty]
            public string m_AssetGuid;

            /// <summary>
            /// Returns all asset references to the audio component.
            /// <para>Even if the asset guid is invalid, it will still be returned.</para>
            /// </summary>
            /// <returns>A list containing a string of the m_AssetGuid, or null when no asset guid is set</returns>
            public override List<string> GetAssetReferences()
            {
                if (string.IsNullOrEmpty(m_AssetGuid))
                {
                    return null;
                }

                return new List<string> { m_AssetGuid };
            }

            [JsonProperty]
            public bool m_IsLooping;
            [JsonProperty]
            public bool m_PlayOnStart;
            [JsonProperty]
            public float m_Volume = 1.0f;
            [JsonProperty]
            public bool m_Is3DAudio = true;
            [JsonProperty]
            public float m_Doppler = 1.0f;
            [JsonProperty]
            public float m_MaxVolumeDistance = 1.0f;
            [JsonProperty]
            public SignalConnector m_VolumeSignalConnector = new SignalConnector(SignalTypes.Float, SignalTypes.Unknown);
            [JsonProperty]
            public SignalConnector m_IsPlayingSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean);
            [JsonProperty]
            public SignalConnector m_PlaySignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);
            [JsonProperty]
            public SignalConnector m_StopSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);
            [JsonProperty]
            public SignalConnector m_PauseSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);
            [JsonProperty]
            public SignalConnector m_PlayStopSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);
        }

        /// <summary>
        /// SetData replaces this object as a whole, and every property below reads through it, so
        /// they always reflect whichever Data was set last.
        /// </summary>
        private Data m_Data = new Data();

        public string AssetGuid => m_Data.m_AssetGuid;
        public bool IsLooping => m_Data.m_IsLooping;
        public bool PlayOnStart => m_Data.m_PlayOnStart;
        public float Volume => m_Data.m_Volume;
        public bool Is3DAudio => m_Data.m_Is3DAudio;
        public float Doppler => m_Data.m_Doppler;
        public float MaxVolumeDistance => m_Data.m_MaxVolumeDistance;
        public SignalConnector VolumeSignalConnector => m_Data.m_VolumeSignalConnector;
        /// <summary>
        /// Unlike the other properties, this reads the live AudioSource rather than the stored
        /// settings.
        /// </summary>
        public bool IsPlaying => m_AudioSource.isPlaying;

        public SignalConnector IsPlayingSignalConnector => m_Data.m_IsPlayingSignalConnector;
        public SignalConnector PlaySignalConnector => m_Data.m_PlaySignalConnector;
        public SignalConnector StopSignalConnector => m_Data.m_StopSignalConnector;
        public SignalConnector PauseSignalConnector => m_Data.m_PauseSignalConnector;
        public SignalConnector PlayStopSignalConnector => m_Data.m_PlayStopSignalConnector;

        private AudioSource m_AudioSource;
        /// <summary>
        /// Playing state seen on the previous poll; DetectIsPlayingChanges compares against it so
        /// the connector fires only on transitions.
        /// </summary>
        private bool m_AudioSourceIsPlayingLastValue;

        /// <summary>
        /// Null until RegisterOnStoppedCallback creates it. While it is set, Play, Stop and Pause
        /// use it instead of the AudioSource, and OnInspectorClosed clears it.
        /// </summary>
        private ManagedAudioSource m_ManagedAudioSource;

        protected void Awake()
        {
            // Fetching or adding the source here gives the Change methods and SetAsset a source to
            // write to.
            m_AudioSource = this.AddOrGetComponent<AudioSource>();

            // The null-conditional lets the component work in scenes without a GizmoSpawner; a
            // spawner with no entry for this type logs an error instead.
            GizmoSpawner.Instance?.SpawnGizmo(this);
        }
        
        private void Update()
        {
            DetectIsPlayingChanges();
        }

        public override DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataBase data)
        {
            m_Data = data as Data;
        }

        /// <summary>
        /// Applies the settings held in the current Data to the source and wires the connectors. It
        /// reads m_Data, so the values come from whatever SetData stored last.
        /// </summary>
        public override void AfterDeserialization()
        {
            // A missing or malformed asset guid leaves the clip unassigned.
            if (Guid.TryParse(AssetGuid, out Guid assetId))
            {
                SetAsset(assetId);
            }
            IsPlayingSignalConnector.Setup();

            if (m_AudioSource != null)
            {
                // Seeding the last-seen state keeps the first Update after loading from reporting
                // a change that already held before deserialization.
                m_AudioSourceIsPlayingLastValue = m_AudioSource.isPlaying;
            }
            else
            {
                m_AudioSourceIsPlayingLastValue = false;
            }

            VolumeSignalConnector.Setup();
            // Removing the handler before adding it keeps a single subscription when this method
            // runs more than once, so one signal does not change the volume twice. The same
            // pattern is used for each connector below.
            VolumeSignalConnector.IncomingFloatActions -= ChangeVolume;
            VolumeSignalConnector.IncomingFloatActions += ChangeVolume;

            // Volume and looping are applied only in SetAsset, so only these three settings are
            // pushed here; with no valid guid the source keeps its current volume and loop values.
            ChangeIs3DAudio(Is3DAudio);
            ChangeDoppler(Doppler);
            ChangeMaxVolumeDistance(MaxVolumeDistance);

            PlaySignalConnector.Setup();
            PlaySignalConnector.IncomingBoolActions -= Play;
            PlaySignalConnector.IncomingBoolActions += Play;

            StopSignalConnector.Setup();
            StopSignalConnector.IncomingBoolActions -= Stop;
            StopSignalConnector.IncomingBoolActions += Stop;

            PauseSignalConnector.Setup();
            PauseSignalConnector.IncomingBoolActions -= Pause;
            PauseSignalConnector.IncomingBoolActions += Pause;

            PlayStopSignalConnector.Setup();
            PlayStopSignalConnector.IncomingBoolActions -= PlayStop;
            PlayStopSignalConnector.IncomingBoolActions += PlayStop;
        }

        public void Play()
        {
            // Resumes when paused and otherwise calls Play. The managed source decides pausing
            // through its own IsPaused, and the plain source through IsAudioSourcePaused.
            if (m_ManagedAudioSource != null)
            {
                if (m_ManagedAudioSource.IsPaused)
                {
                    m_ManagedAudioSource.UnPause();
                }
                else
                {
                    m_ManagedAudioSource.Play();
                }
            }
            else
            {
                if (IsAudioSourcePaused())
                {
                    m_AudioSource?.UnPause();
                }
                else
                {
                    m_AudioSource.Play();
                }
            }
        }

        public void Stop()
        {
            if (m_ManagedAudioSource != null)
            {
                m_ManagedAudioSource.Stop();
            }
            else
            {
                m_AudioSource?.Stop();
            }
        }

        public void Pause()
        {
            if (m_ManagedAudioSource != null)
            {
                m_ManagedAudioSource.Pause();
            }
            else
            {
                m_AudioSource?.Pause();
            }
        }

        /// <summary>
        /// Moves the refresh callback from the old guid to the new one before storing it, so
        /// Refresh fires only for the current asset. For example, switching from asset A to asset B
        /// deregisters A, stores B's string and registers B.
        /// </summary>
        public void SetAsset(Guid id)
        {
            DeregisterAssetRefreshCallback(AssetGuid);
            m_Data.m_AssetGuid = id.ToString();
            RegisterAssetRefreshCallback(id);

            AudioClip asset = this.GetObjectFromAssetGuid<AudioClip>(AssetGuid);

            m_AudioSource = this.AddOrGetComponent<AudioSource>();

            m_AudioSource.clip = asset;
            m_AudioSource.volume = Volume;
            m_AudioSource.loop = IsLooping;

            // Starts playback directly on the AudioSource, bypassing any managed source, and does
            // so on every call, including each Refresh.
            if (m_Data.m_PlayOnStart)
            {
                m_AudioSource.Play();
            }
        }

        public void ChangePlayOnStart(bool value)
        {
            m_Data.m_PlayOnStart = value;

            // Turning the flag on also starts playback right away; turning it off leaves playback
            // that is already running untouched.
            if (m_Data.m_PlayOnStart)
            {
                Play();
            }
        }

        public void ChangeIsLooping(bool value)
        {
            m_Data.m_IsLooping = value;
            m_AudioSource.loop = IsLooping;
        }

        public void ChangeIs3DAudio(bool value)
        {
            m_Data.m_Is3DAudio = value;
            // A spatialBlend of 1 is fully 3D and 0 is fully 2D; no value in between is used.
            m_AudioSource.spatialBlend = Is3DAudio ? 1 : 0;
        }

        public void ChangeDoppler(float value)
        {
            m_Data.m_Doppler = value;
            m_AudioSource.dopplerLevel = Doppler;
        }

        public void ChangeMaxVolumeDistance(float value)
        {
            m_Data.m_MaxVolumeDistance = value;
            // The setting is written to minDistance, the range within which the source plays at
            // full volume.
            m_AudioSource.minDistance = MaxVolumeDistance;
        }

        public void ChangeVolume(float value)
        {
            m_Data.m_Volume = value;
            m_AudioSource.volume = Volume;
        }

        /// <summary>
        /// Seeks to value seconds. On a source that is not playing, it starts playback just long
        /// enough to set the time and then pauses. IsAudioSourcePaused then sees time above zero,
        /// so the next Play resumes from there. For example, ChangeTime(5) on a stopped clip leaves
        /// it paused at 5 s.
        /// </summary>
        public void ChangeTime(float value)
        {
            if (IsPlaying)
            {
                m_AudioSource.time = value;
            }
            else
            {
                m_AudioSource.Play();
                m_AudioSource.time = value;
                m_AudioSource.Pause();
            }
        }

        /// <summary>
        /// Creates the managed source lazily from the current AudioSource on first registration;
        /// later registrations go to the same instance.
        /// </summary>
        public void RegisterOnStoppedCallback(Action onStoppedCallback)
        {
            if (m_ManagedAudioSource == null)
            {
                m_ManagedAudioSource = new ManagedAudioSource(AudioManager.Instance, m_AudioSource);
            }

            m_ManagedAudioSource.RegisterOnStoppedCallback(onStoppedCallback);
        }

        /// <summary>
        /// Clearing the managed source returns Play, Stop and Pause to the plain AudioSource;
        /// stopped callbacks would have to be registered again to use it.
        /// </summary>
        public override void OnInspectorClosed()
        {
            DeregisterManagedAudioSource();
        }

        /// <summary>
        /// Connector handler: only a true value triggers the action, so a false sent to play, pause
        /// or stop is ignored.
        /// </summary>
        private void Play(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                Play();
            }
        }

        private void Pause(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                Pause();
            }
        }

        private void Stop(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                Stop();
            }
        }

        /// <summary>
        /// Uses both values: true plays or resumes, and false stops.
        /// </summary>
        private void PlayStop(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                Play();
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Adapter that drops the old value so the connector can drive the public ChangeVolume.
        /// </summary>
        private void ChangeVolume(float oldValue, float newValue)
        {
            ChangeVolume(newValue);
        }

        private void DetectIsPlayingChanges()
        {
            if (m_AudioSource == null)
            {
                return;
            }

            if (m_AudioSource.isPlaying != m_AudioSourceIsPlayingLastValue)
            {
                m_AudioSourceIsPlayingLastValue = m_AudioSource.isPlaying;

                // Because this is polling, it catches a clip that ends by itself as well as state
                // changes made through this class.
                IsPlayingSignalConnector.SetBool(m_AudioSource.isPlaying, true);
            }
        }

        private void DeregisterManagedAudioSource()
        {
            if (m_ManagedAudioSource == null)
            {
                return;
            }

            // The manager may already be gone, hence the null check; the local reference is
            // cleared either way.
            AudioManager.Instance?.DeregisterSource(m_ManagedAudioSource);
            m_ManagedAudioSource = null;
        }

        private bool IsAudioSourcePaused()
        {
            if (m_AudioSource == null)
            {
                return false;
            }
            
            // The state is inferred from the source itself: paused means not playing, yet with a
            // playback position past zero.
            return !m_AudioSource.isPlaying && m_AudioSource.time > 0f;
        }

        /// <summary>
        /// Called when the referenced asset changes. Reapplying its id reloads the clip and, if
        /// PlayOnStart is set, starts playback again.
        /// </summary>
        protected override void Refresh(Asset asset)
        {
            SetAsset(asset.MetaData.Id);
        }
    }
}
