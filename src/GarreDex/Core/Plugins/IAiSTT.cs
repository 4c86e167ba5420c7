using System;

namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// Turns recorded audio into text; the result arrives only through the callback.
    /// </summary>
    public interface IAiSTT
    {
        /// <summary>
        /// Submits recorded audio data to the STT service for transcription.
        /// </summary>
        /// <param name="audioData">The audio data to transcribe.</param>
        /// <param name="onFinishedRequest">Callback invoked with the transcribed text when the request completes.</param>
        public void SubmitToSTT(byte[] audioData, Action<string> onFinishedRequest);
    }
}
