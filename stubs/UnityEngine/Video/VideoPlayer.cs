// Stand-in for the Unity engine (UnityEngine.Video): not Unity's code, only the members this project calls. Plain state, no decoder.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, RenderTexture }

    public class VideoClip : Object
    {
        public double length { get; set; }
        public ulong frameCount { get; set; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public long frame { get; set; } = -1;
        public ulong frameCount => clip?.frameCount ?? 0;
        public double length => clip?.length ?? 0;
        public uint width { get; set; }
        public uint height { get; set; }

        /// <summary>
        /// Prepare finishes at once and raises prepareCompleted inside the call, unlike Unity,
        /// which prepares over later frames. Playing never advances time or frame, and
        /// loopPointReached is never raised.
        /// </summary>
        public void Prepare()
        {
            if (isPrepared) return;
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }
        public void Play() { Prepare(); isPlaying = true; }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; isPrepared = false; time = 0; frame = -1; }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
    }
}
