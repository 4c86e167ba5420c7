/*
 * Drives a Unity VideoPlayer on a screen, taking its source either from an asset GUID or from a
 * direct URL, and draws a timeline bar with a moving indicator below the screen. Awake creates the
 * player and finds the control-bar children. AfterDeserialization applies the stored source and
 * wires the input connectors to the Play, Stop, Pause, PlayStop and URL handlers. Update polls
 * playback state, sends changes out through the is-playing connector, and moves the indicator
 * while playing. Each time a source is set, one coroutine waits for the video's dimensions and
 * then resizes the screen to match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.XR.Interaction.Toolkit;
using GarreDex.Core.AssetManagment;
using GarreDex.Signals;

namespace GarreDex.Core.Components
{
    public class VideoScreenData : ScreenData
    {
        /// <summary>
        /// Created or fetched in SetupVideoPlayer; SetAsset, SetVideoUrl and ChangeTime assume that
        /// has already run, while most other public methods return early when it is null.
        /// </summary>
        private VideoPlayer m_VideoPlayer = null;

        /// <summary>
        /// Found among the direct children by the names "Timeline" and "TimeIndicator" in
        /// SetupControlBar; if absent they stay null and the mesh, position and shadow updates skip
        /// them.
        /// </summary>
        private GameObject m_Timeline = null;
        private GameObject m_TimeIndicator = null;
        private MeshFilter m_MeshFilterTimeline = null;
        private MeshFilter m_MeshFilterTimeIndicator = null;
        private MeshRenderer m_MeshRendererTimeline = null;
        private MeshRenderer m_MeshRendererTimeIndicator = null;
        
        /// <summary>
        /// Holds the running InitialAdjustScreenCoroutine so that at most one runs at a time; the
        /// coroutine resets it to null when it finishes.
        /// </summary>
        private Coroutine m_InitialAdjustScreenCoroutine = null;

        /// <summary>
        /// Height of the bar below the screen, recomputed as 10% of the screen height in
        /// SetupControlBar and ChangeHeight; for example, a height of 0.6 gives 0.06.
        /// </summary>
        private float m_HeightControlBar = 0.06f;
        /// <summary>
        /// Fraction of the screen width used for the indicator; for example, width 2 gives a
        /// 0.02-wide indicator. ScaleCollider also uses it as the collider depth.
        /// </summary>
        private const float TIME_INDICATOR_RELATIVE_WIDTH = 0.01f;

        public enum VideoScreenTypes : byte
        {
            Url,
            Asset,
        }

        /// <summary>
        /// Serialized settings; m_VideoScreenType decides whether m_AssetGuid or m_VideoUrl feeds
        /// the player.
        /// </summary>
        public class Data : DataScreen
        {
            [JsonProperty("m_VideoUrl")]
            public string m_VideoUrl = null;

            [JsonProperty("m_IsLooping")]
            public bool m_IsLooping = false;

            [JsonProperty("m_PlayOnStart")]
            public bool m_PlayOnStart = false;

            /// <summary>
            /// Returns null rather than an empty list when no GUID is stored.
            /// </summary>
            public override List<string> GetAssetReferences()
            {
                if (string.IsNullOrEmpty(m_AssetGuid))
                    return null;

                return new List<string>() { m_AssetGuid };
            }

            [JsonProperty("m_AssetGuid")]
            public string m_AssetGuid = "";

            [JsonProperty("m_VideoScreenType")]
            public VideoScreenTypes m_VideoScreenType = VideoScreenTypes.Asset;

            /// <summary>
            /// Play, Stop, Pause, PlayStop and SetUrl are input connectors; AfterDeserialization
            /// subscribes handlers to their incoming actions.
            /// </summary>
            [JsonProperty("m_PlaySignalConnector")]
            public SignalConnector m_PlaySignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

            [JsonProperty("m_StopSignalConnector")]
            public SignalConnector m_StopSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

            [JsonProperty("m_PauseSignalConnector")]
            public SignalConnector m_PauseSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

            [JsonProperty("m_PlayStopSignalConnector")]
            public SignalConnector m_PlayStopSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);

            /// <summary>
            /// The only connector with an outgoing type; DetectIsPlayingChanges pushes the playback
            /// state through it.
            /// </summary>
            [JsonProperty("m_IsPlayingSignalConnector")]
            public SignalConnector m_IsPlayingSignalConnector = new SignalConnector(SignalTypes.Unknown, SignalTypes.Boolean);

            [JsonProperty("m_SetUrlSignalConnector")]
            public SignalConnector m_SetUrlSignalConnector = new SignalConnector(SignalTypes.String, SignalTypes.Unknown);
        }

        /// <summary>
        /// Replaced as a whole by SetData; SubData gives the base screen the same instance.
        /// </summary>
        private Data m_Data = new Data();
        protected override DataScreen SubData => m_Data;

        public string AssetGuid => m_Data.m_AssetGuid;
        public VideoScreenTypes VideoScreenType => m_Data.m_VideoScreenType;
        public string VideoUrl => m_Data.m_VideoUrl;
        public bool IsLooping => m_Data.m_IsLooping;
        public bool PlayOnStart => m_Data.m_PlayOnStart;

        public bool IsPlaying => m_VideoPlayer != null && m_VideoPlayer.isPlaying;

        /// <summary>
        /// Last isPlaying value seen by DetectIsPlayingChanges, so the signal is sent only when the
        /// value flips.
        /// </summary>
        private bool m_VideoPlayerIsPlayingLastValue = false;
        public SignalConnector IsPlayingSignalConnector => m_Data.m_IsPlayingSignalConnector;
        public SignalConnector PlaySignalConnector => m_Data.m_PlaySignalConnector;
        public SignalConnector StopSignalConnector => m_Data.m_StopSignalConnector;
        public SignalConnector PauseSignalConnector => m_Data.m_PauseSignalConnector;
        public SignalConnector PlayStopSignalConnector => m_Data.m_PlayStopSignalConnector;
        public SignalConnector SetUrlSignalConnector => m_Data.m_SetUrlSignalConnector;

        /// <summary>
        /// The player must exist before UpdateContentRatio reads its size and before
        /// SetupControlBar positions the indicator. With no video loaded yet, the ratio is left
        /// unchanged.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            SetupVideoPlayer();
            UpdateContentRatio();

            SetupControlBar();
        }

        /// <summary>
        /// The indicator moves here only during playback; Pause and Stop reposition it once
        /// themselves.
        /// </summary>
        private void Update()
        {
            DetectIsPlayingChanges();

            if (m_VideoPlayer != null && m_VideoPlayer.isPlaying)
            {
                SetPositionTimeIndicator();
            }
        }

        public override DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataBase data)
        {
            // The "as" cast yields null for any other data type, and m_Data then becomes null.
            m_Data = data as Data;
        }

        public override void AfterDeserialization()
        {
            base.AfterDeserialization();

            // SetupVideoPlayer runs again so the player exists even if this is called before
            // Awake; it reuses an existing component.
            SetupVideoPlayer();
            if (m_Data.m_VideoScreenType == VideoScreenTypes.Asset)
            {
                // An empty or unparseable GUID becomes Guid.Empty, which clears the asset instead
                // of throwing.
                if (Guid.TryParse(m_Data.m_AssetGuid, out var guid))
                {
                    SetAsset(guid);
                }
                else
                {
                    SetAsset(Guid.Empty);
                }
            }
            else
            {
                SetVideoUrl(m_Data.m_VideoUrl);
            }

            m_Data.m_IsPlayingSignalConnector.Setup();

            // Seeded from the current state so the first Update does not send a spurious change.
            if (m_VideoPlayer != null)
                m_VideoPlayerIsPlayingLastValue = m_VideoPlayer.isPlaying;
            else 
                m_VideoPlayerIsPlayingLastValue = false;

            m_Data.m_PlaySignalConnector.Setup();
            // Each handler is removed before it is added, so repeated deserialization leaves
            // exactly one subscription.
            m_Data.m_PlaySignalConnector.IncomingBoolActions -= Play;
            m_Data.m_PlaySignalConnector.IncomingBoolActions += Play;

            m_Data.m_StopSignalConnector.Setup();
            m_Data.m_StopSignalConnector.IncomingBoolActions -= Stop;
            m_Data.m_StopSignalConnector.IncomingBoolActions += Stop;

            m_Data.m_PauseSignalConnector.Setup();
            m_Data.m_PauseSignalConnector.IncomingBoolActions -= Pause;
            m_Data.m_PauseSignalConnector.IncomingBoolActions += Pause;

            m_Data.m_PlayStopSignalConnector.Setup();
            m_Data.m_PlayStopSignalConnector.IncomingBoolActions -= PlayStop;
            m_Data.m_PlayStopSignalConnector.IncomingBoolActions += PlayStop;

            m_Data.m_SetUrlSignalConnector.IncomingStringActions -= SetUrlFromSignal;
            m_Data.m_SetUrlSignalConnector.IncomingStringActions += SetUrlFromSignal;
            m_Data.m_SetUrlSignalConnector.Setup();
        }

        /// <summary>
        /// Deregisters the refresh callback of the previous GUID before replacing it. Guid.Empty
        /// clears the clip and URL and returns without starting the resize coroutine. Refresh also
        /// calls this with the refreshed asset's id, which reloads the video.
        /// </summary>
        public void SetAsset(Guid guid)
        {
            DeregisterAssetRefreshCallback(m_Data.m_AssetGuid);
            m_VideoPlayer.clip = null;

            if (guid == Guid.Empty)
            {
                m_Data.m_AssetGuid = "";
                m_VideoPlayer.url = null;
                return;
            }

            m_Data.m_AssetGuid = guid.ToString();
            RegisterAssetRefreshCallback(guid);

            // The lookup may yield a VideoClip or a URL string. Any other result, or null, leaves
            // the source and URL untouched, and the clip stays null.
            var asset = this.GetObjectFromAssetGuid<object>(m_Data.m_AssetGuid);

            if (asset is VideoClip)
            {
                m_VideoPlayer.source = VideoSource.VideoClip;
                m_VideoPlayer.clip = asset as VideoClip;
            }
            else if (asset is string)
            {
                m_VideoPlayer.source = VideoSource.Url;
                m_VideoPlayer.url = asset as string;
            }

            // Looping and play-on-start are applied after the source is set, so they act on the
            // new video.
            m_VideoPlayer.isLooping = m_Data.m_IsLooping;
            if (m_Data.m_PlayOnStart)
                m_VideoPlayer.Play();

            if (m_InitialAdjustScreenCoroutine == null)
                m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
        }

        /// <summary>
        /// Ignored unless the screen is in URL mode; an identical URL returns early, so playback is
        /// not restarted.
        /// </summary>
        public void ChangeVideoUrl(string url)
        {
            if (m_Data.m_VideoScreenType != VideoScreenTypes.Url)
                return;

            if (url == m_Data.m_VideoUrl)
                return;

            SetVideoUrl(url);
        }

        /// <summary>
        /// The type is stored first because SetAsset and SetVideoUrl do not check it themselves.
        /// The coroutine start below is guarded, so it does not duplicate the one those methods
        /// start.
        /// </summary>
        public void ChangeVideoSource(VideoScreenTypes source)
        {
            m_Data.m_VideoScreenType = source;

            if (source == VideoScreenTypes.Url)
            {
                SetVideoUrl(m_Data.m_VideoUrl);
            }
            else
            {
                if (Guid.TryParse(m_Data.m_AssetGuid, out var guid))
                {
                    SetAsset(guid);
                }
                else
                {
                    SetAsset(Guid.Empty);
                }
            }

            if (m_InitialAdjustScreenCoroutine == null)
                m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
        }

        public override void ChangeHeight(float height, bool ignoreScreenType = false)
        {
            base.ChangeHeight(height, ignoreScreenType);

            // The base call has already updated m_Height, so the bar follows the new height; for
            // example, a height of 1.2 gives 0.12. The meshes are then rebuilt to match.
            m_HeightControlBar = 0.1f * SubData.m_Height;
            TransformTimeline();
            ScaleTimeIndicator();
        }

        public override void ChangeWidth(float width, bool ignoreScreenType = false)
        {
            base.ChangeWidth(width, ignoreScreenType);

            // A width change keeps the bar height and only rebuilds the two meshes.
            TransformTimeline();
            ScaleTimeIndicator();
        }

        public override void ChangeHasShadow(bool value)
        {
            base.ChangeHasShadow(value);

            // Also set stuff for timeline and time indicator

            if (!value)
            {
                // Copies the screen's shadow setting onto the child renderers, skipping any that
                // are missing.
                if (m_MeshRendererTimeline != null)
                    m_MeshRendererTimeline.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                if (m_MeshRendererTimeIndicator != null)
                    m_MeshRendererTimeIndicator.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
            else
            {
                if (m_MeshRendererTimeline != null)
                    m_MeshRendererTimeline.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

                if (m_MeshRendererTimeIndicator != null)
                    m_MeshRendererTimeIndicator.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            }
        }

        public void PlayPause()
        {
            // Toggles on the current isPlaying: if playing, it pauses; otherwise it calls Play
            // with that method's checks.
            if (m_VideoPlayer == null)
                return;

            if (m_VideoPlayer.isPlaying)
            {
                Pause();
            }
            else
            {
                Play();
            }
        }

        public void Play()
        {
            if (m_VideoPlayer == null)
                return;

            // In URL mode with no URL, nothing plays. In asset mode, Play is called even when no
            // clip is assigned.
            if (m_Data.m_VideoScreenType == VideoScreenTypes.Url && string.IsNullOrEmpty(m_Data.m_VideoUrl))
                return;

            m_VideoPlayer.Play();
        }

        public void Pause()
        {
            if (m_VideoPlayer == null)
                return;

            m_VideoPlayer.Pause();
            // Moves the indicator at once, because Update stops moving it once playback ends.
            SetPositionTimeIndicator();
        }

        public void Stop()
        {
            if (m_VideoPlayer == null)
                return;

            m_VideoPlayer.Stop();
            SetPositionTimeIndicator();
        }

        public void ChangeIsLooping(bool value)
        {
            // With no player the stored flag is left unchanged as well.
            if (m_VideoPlayer == null)
                return;

            m_Data.m_IsLooping = value;
            m_VideoPlayer.isLooping = value;
        }

        public void ChangeTime(float value)
        {
            // The value is in seconds, as VideoPlayer.time expects.
            if (IsPlaying)
            {
                m_VideoPlayer.time = value;
            }
            else
            {
                // Only changing time while paused does not refresh the texture, so we need to actually play the video to refresh it.
                m_VideoPlayer.Play();
                m_VideoPlayer.time = value;
                m_VideoPlayer.Pause();
            }
        }

        public void ChangePlayOnStart(bool value)
        {
            // Setting true also starts playback now; setting false does not stop it.
            m_Data.m_PlayOnStart = value;

            if (m_Data.m_PlayOnStart)
                Play();
        }

        protected override void ScaleCollider(float width, float height)
        {
            // Stretches the collider down to cover the control bar. With width 1, height 0.6 and
            // bar 0.06, the size is (1, 0.66, 0.01) and the center y is 0.33 − 0.06 = 0.27, so the
            // box spans from −0.06 to 0.6.
            height += m_HeightControlBar;
            var collider = this.AddOrGetComponent<BoxCollider>();
            collider.size = new Vector3(width, height, TIME_INDICATOR_RELATIVE_WIDTH);
            collider.center = new Vector3(width / 2f, height / 2f - m_HeightControlBar, collider.center.z);
        }

        // Internal //
        //----------//

        private void Play(bool oldValue, bool newValue)
        {
            // Only a true value acts; false is ignored. The same holds for Pause and Stop below.
            if (newValue)
                Play();
        }

        private void Pause(bool oldValue, bool newValue)
        {
            if (newValue)
                Pause();
        }

        private void Stop(bool oldValue, bool newValue)
        {
            if (newValue)
                Stop();
        }

        private void PlayStop(bool oldValue, bool newValue)
        {
            // Unlike the single-action handlers, false here stops the video.
            if (newValue)
                Play();
            else
                Stop();
        }

        private void SetUrlFromSignal(string oldValue, string newValue)
        {
            // Routed through ChangeVideoUrl, so it is ignored outside URL mode and for an
            // unchanged URL.
            ChangeVideoUrl(newValue);
        }

        private void SetupVideoPlayer()
        {
            // AddOrGetComponent reuses an existing player, so calling this from both Awake and
            // AfterDeserialization creates only one.
            var videoPlayer = this.AddOrGetComponent<VideoPlayer>();
            m_VideoPlayer = videoPlayer;

            videoPlayer.source = VideoSource.Url;
            // Playback starts only through Play or the play-on-start setting.
            videoPlayer.playOnAwake = false;

            // Remove-then-add keeps a single loop-point subscription across repeated setup.
            videoPlayer.loopPointReached -= OnLoopPointReached;
            videoPlayer.loopPointReached += OnLoopPointReached;
        }

        private void SetupControlBar()
        {
            // Bar height must be set before the meshes are generated below.
            m_HeightControlBar = 0.1f * SubData.m_Height;

            // Only direct children are scanned. Missing MeshFilter or MeshRenderer components are
            // added, and the renderers are enabled.
            foreach (Transform child in gameObject.transform)
            {
                if (child.name == "Timeline")
                {
                    m_Timeline = child.gameObject;

                    m_MeshFilterTimeline = m_Timeline.GetComponent<MeshFilter>();
                    if (m_MeshFilterTimeline == null)
                        m_MeshFilterTimeline = m_Timeline.AddComponent<MeshFilter>();

                    m_MeshRendererTimeline = m_Timeline.GetComponent<MeshRenderer>();
                    if (m_MeshRendererTimeline == null)
                        m_MeshRendererTimeline = m_Timeline.AddComponent<MeshRenderer>();

                    m_MeshRendererTimeline.enabled = true;

                    TransformTimeline();
                }
                else if (child.name == "TimeIndicator")
                {
                    m_TimeIndicator = child.gameObject;

                    m_MeshFilterTimeIndicator = m_TimeIndicator.GetComponent<MeshFilter>();
                    if (m_MeshFilterTimeIndicator == null)
                        m_MeshFilterTimeIndicator = m_TimeIndicator.AddComponent<MeshFilter>();

                    m_MeshRendererTimeIndicator = m_TimeIndicator.GetComponent<MeshRenderer>();
                    if (m_MeshRendererTimeIndicator == null)
                        m_MeshRendererTimeIndicator = m_TimeIndicator.AddComponent<MeshRenderer>();

                    m_MeshRendererTimeIndicator.enabled = true;

                    ScaleTimeIndicator();
                    SetPositionTimeIndicator();
                }
            }
        }

        private void TransformTimeline()
        {
            if (m_Timeline == null || m_MeshFilterTimeline == null)
                return;

            // The bar mesh is the full screen width by the bar height, built with the screen's
            // double-sided and type settings.
            GenerateMesh(SubData.m_Width, m_HeightControlBar, SubData.m_IsDoubleSided, SubData.m_ScreenType, m_MeshFilterTimeline);

            // Placed one bar height below the screen origin along the screen's up axis, then
            // offset 0.001 along its forward axis.
            m_Timeline.transform.position = gameObject.transform.position - gameObject.transform.up * m_HeightControlBar;
            m_Timeline.transform.position += gameObject.transform.forward * 0.001f;
        }

        private void ScaleTimeIndicator()
        {
            if (m_TimeIndicator == null || m_MeshFilterTimeIndicator == null)
                return;

            // Same height as the bar but 1% of the width, for example 0.01 for a width of 1.
            GenerateMesh(SubData.m_Width * TIME_INDICATOR_RELATIVE_WIDTH, m_HeightControlBar, SubData.m_IsDoubleSided, SubData.m_ScreenType, m_MeshFilterTimeIndicator);
        }

        private void SetPositionTimeIndicator()
        {
            if (m_TimeIndicator == null || m_VideoPlayer == null)
                return;

            // The start position is one indicator width right of the bar's left end.
            m_TimeIndicator.transform.position = gameObject.transform.position - gameObject.transform.up * m_HeightControlBar;
            m_TimeIndicator.transform.position += gameObject.transform.right * SubData.m_Width * TIME_INDICATOR_RELATIVE_WIDTH;

            // Before a frame is available (frame −1) or with no frame count, the indicator stays
            // at the start.
            if (m_VideoPlayer.frame == -1 || m_VideoPlayer.frameCount == 0)
                return;

            // Travel is the width minus two indicator widths. With width 1 at frame 250 of 500,
            // that is 0.5 × 0.98 = 0.49, plus the 0.01 start offset, so the indicator sits at
            // 0.50.
            var relativeCurrentPos = m_VideoPlayer.frame / (float)m_VideoPlayer.frameCount;
            var timelinePos = SubData.m_Width - SubData.m_Width * TIME_INDICATOR_RELATIVE_WIDTH * 2f;
            m_TimeIndicator.transform.position += gameObject.transform.right * relativeCurrentPos * timelinePos;
        }

        private void OnLoopPointReached(VideoPlayer videoPlayer)
        {
        }

        private void UpdateContentRatio()
        {
            if (m_VideoPlayer.width == 0 || m_VideoPlayer.height == 0)
                return;

            // The ratio is width over height, for example 1920 × 1080 gives about 1.778. A zero
            // dimension leaves the previous ratio.
            m_ContentRatio = m_VideoPlayer.width / (float)m_VideoPlayer.height;
        }

        private void DetectIsPlayingChanges()
        {
            if (m_VideoPlayer == null)
                return;

            if (m_VideoPlayer.isPlaying != m_VideoPlayerIsPlayingLastValue)
            {
                m_VideoPlayerIsPlayingLastValue = m_VideoPlayer.isPlaying;

                // Sent only when the value flips, so a steady state produces no repeated signals.
                m_Data.m_IsPlayingSignalConnector.SetBool(m_VideoPlayer.isPlaying, true);
            }
        }

        private void SetVideoUrl(string url)
        {
            // An empty URL clears the stored value but leaves the player's current source as it
            // is.
            if (string.IsNullOrEmpty(url))
            {
                m_Data.m_VideoUrl = null;
                return;
            }

            // Uri parsing normalizes the string and throws UriFormatException for relative or
            // malformed input, before anything is stored.
            m_Data.m_VideoUrl = new Uri(url).ToString();

            m_VideoPlayer.clip = null;
            m_VideoPlayer.url = m_Data.m_VideoUrl;
            m_VideoPlayer.source = VideoSource.Url;

            m_VideoPlayer.isLooping = m_Data.m_IsLooping;
            if (m_Data.m_PlayOnStart)
                m_VideoPlayer.Play();

            if (m_InitialAdjustScreenCoroutine == null)
                m_InitialAdjustScreenCoroutine = StartCoroutine(InitialAdjustScreenCoroutine());
        }

        /// <summary>
        /// Checks every frame until the player reports nonzero dimensions, then resizes through
        /// AdjustSize. While it waits, further source changes do not start another run.
        /// </summary>
        private IEnumerator InitialAdjustScreenCoroutine()
        {
            yield return new WaitUntil(() => m_VideoPlayer.width != 0 && m_VideoPlayer.height != 0);
            UpdateContentRatio();
            AdjustSize();
            m_InitialAdjustScreenCoroutine = null;
        }

        /// <summary>
        /// An asset refresh reloads through SetAsset with the asset's own id.
        /// </summary>
        protected override void Refresh(Asset asset) => SetAsset(asset.MetaData.Id);
    }
}
