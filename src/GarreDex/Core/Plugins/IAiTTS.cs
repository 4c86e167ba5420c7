using System;

namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// Turns text into speech; the audio bytes arrive through the callback, not as a return value.
    /// </summary>
    public interface IAiTTS
    {
        /// <summary>
        /// Submits text to the TTS service for speech generation.
        /// </summary>
        /// <param name="text">The text to convert to speech.</param>
        /// <param name="voice">The voice to use for TTS (e.g., "verse", "alloy").</param>
        /// <param name="instructions">Optional instructions for how the speech should be delivered.</param>
        /// <param name="onFinishedRequest">Callback invoked with the audio data when the request completes.</param>
        public void SubmitToTTS(string text, string voice, string instructions, Action<byte[]> onFinishedRequest);
    }
}
