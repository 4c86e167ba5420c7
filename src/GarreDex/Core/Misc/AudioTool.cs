/*
 * Converts between WAV byte arrays and Unity AudioClips as 16-bit PCM. WavToAudioClip reads the
 * channel count and sample rate from fixed header offsets and turns the 16-bit samples into
 * floats. ConvertToWav first reserves a zeroed 44-byte header and writes the samples after it. It
 * then seeks back and fills in the header, whose RIFF size depends on the finished stream length.
 * ConvertClipToWav and WriteWavHeader form a second path: a BinaryWriter writes the header first,
 * and the sample rate is always 16000 Hz. BitConverter uses platform byte order, which matches
 * WAV's little-endian layout on little-endian machines.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace GarreDex.Core.Misc
{
    public static class AudioTool
    {
        /// <summary>
        /// The canonical PCM header is 12 bytes of RIFF descriptor, 24 bytes of fmt chunk and 8
        /// bytes of data chunk header.
        /// </summary>
        private const int WAV_HEADER_SIZE = 44;

        public static AudioClip WavToAudioClip(byte[] wavFile, string clipName = "GeneratedAudio")
        {
            float[] audioData = DecodeWav(wavFile, out int channels, out int sampleRate);

            if (audioData == null)
            {
                return null;
            }

            // The length is given in sample frames rather than floats: 88200 interleaved stereo
            // floats give 44100 frames.
            AudioClip audioClip = AudioClip.Create(clipName, audioData.Length / channels, channels, sampleRate, false);
            audioClip.SetData(audioData, 0);
            return audioClip;
        }

        public static byte[] ConvertToWav(AudioClip clip)
        {
            // CreateEmpty writes 44 zero bytes, so the samples start at offset 44 and WriteHeader
            // later overwrites the placeholder.
            using (MemoryStream stream = CreateEmpty())
            {
                ConvertAndWrite(stream, clip);

                // The header is written last because its RIFF size field comes from the finished
                // stream length.
                WriteHeader(stream, clip);

                return stream.ToArray();
            }
        }

        private static float[] DecodeWav(byte[] wavFile, out int channels, out int sampleRate)
        {
            channels = 0;
            sampleRate = 0;

            // 28 bytes are the minimum needed to read the channel count at offset 22 and the
            // 4-byte sample rate at offset 24.
            if (wavFile.Length < 28)
            {
                return null;
            }

            channels = BitConverter.ToInt16(wavFile, 22);
            sampleRate = BitConverter.ToInt32(wavFile, 24);

            if (channels <= 0 || sampleRate <= 0)
            {
                return null;
            }

            // The fmt chunk size at offset 16 plus 28 skips the header and the data chunk header:
            // 16 + 28 = 44.
            long dataStartOffset = (long)BitConverter.ToInt32(wavFile, 16) + 28;
            // The long sum cannot overflow even for a huge fmt size. A negative offset, or one
            // past the end, means the header is malformed, and null is returned.
            if (dataStartOffset < 0 || dataStartOffset > wavFile.Length)
            {
                return null;
            }

            int dataStart = (int)dataStartOffset;
            // The bits-per-sample field is never read, so the data is always treated as 16-bit, 2
            // bytes per sample. An odd trailing byte is dropped by the integer division, and
            // channels stay interleaved.
            float[] audioSamples = new float[(wavFile.Length - dataStart) / 2];

            for (int i = 0; i < audioSamples.Length; i++)
            {
                short sample = BitConverter.ToInt16(wavFile, dataStart + i * 2);
                // Dividing by 32768 maps -32768..32767 onto -1.0 to about 0.99997.
                audioSamples[i] = sample / 32768.0f;
            }

            return audioSamples;
        }

        private static MemoryStream CreateEmpty()
        {
            MemoryStream memStream = new MemoryStream();
            byte emptyByte = new byte();

            for (int i = 0; i < WAV_HEADER_SIZE; i++) //preparing the header
            {
                memStream.WriteByte(emptyByte);
            }

            return memStream;
        }

        private static void ConvertAndWrite(Stream stream, AudioClip clip)
        {
            // GetData fills interleaved frames, so the buffer holds samples times channels floats.
            var samples = new float[clip.samples * clip.channels];

            clip.GetData(samples, 0);

            Int16[] intData = new Int16[samples.Length];

            byte[] bytesData = new byte[samples.Length * 2];

            // Scaling by 32767 lets +1.0 become 32767 without exceeding short range. For example,
            // 0.5 gives 16383.5, which the cast truncates to 16383.
            int rescaleFactor = 32767;

            for (int i = 0; i < samples.Length; i++)
            {
                intData[i] = (short)(samples[i] * rescaleFactor);
                var byteArr = new byte[2];
                byteArr = BitConverter.GetBytes(intData[i]);
                byteArr.CopyTo(bytesData, i * 2);
            }

            stream.Write(bytesData, 0, bytesData.Length);
        }

        private static void WriteHeader(Stream stream, AudioClip clip)
        {
            var hz = clip.frequency;
            var channels = clip.channels;
            var samples = clip.samples;

            // Rewinds over the zero placeholder. Every write below has a fixed width, so the
            // header ends exactly at byte 44.
            stream.Seek(0, SeekOrigin.Begin);

            byte[] riff = Encoding.UTF8.GetBytes("RIFF");
            stream.Write(riff, 0, 4);

            // The RIFF size excludes the "RIFF" tag and this field: 1000 data bytes make a
            // 1044-byte stream, and 1036 is stored. GetBytes on the long yields 8 bytes, of which
            // only the first 4 (the low half on little-endian platforms) are written.
            byte[] chunkSize = BitConverter.GetBytes(stream.Length - 8);
            stream.Write(chunkSize, 0, 4);

            byte[] wave = Encoding.UTF8.GetBytes("WAVE");
            stream.Write(wave, 0, 4);

            byte[] fmt = Encoding.UTF8.GetBytes("fmt ");
            stream.Write(fmt, 0, 4);

            byte[] subChunk1 = BitConverter.GetBytes(16);
            stream.Write(subChunk1, 0, 4);

            UInt16 one = 1;

            byte[] audioFormat = BitConverter.GetBytes(one);
            stream.Write(audioFormat, 0, 2);

            // channels is an int, so GetBytes returns 4 bytes and only the first 2 go into the
            // 16-bit field.
            byte[] numChannels = BitConverter.GetBytes(channels);
            stream.Write(numChannels, 0, 2);

            byte[] sampleRate = BitConverter.GetBytes(hz);
            stream.Write(sampleRate, 0, 4);

            byte[] byteRate = BitConverter.GetBytes(hz * channels * 2); // sampleRate * bytesPerSample * number of channels
            stream.Write(byteRate, 0, 4);

            // Bytes per sample frame: 4 for 16-bit stereo.
            UInt16 blockAlign = (ushort)(channels * 2);
            stream.Write(BitConverter.GetBytes(blockAlign), 0, 2);

            UInt16 bps = 16;
            byte[] bitsPerSample = BitConverter.GetBytes(bps);
            stream.Write(bitsPerSample, 0, 2);

            byte[] datastring = Encoding.UTF8.GetBytes("data");
            stream.Write(datastring, 0, 4);

            // The data size in bytes: 44100 stereo frames give 44100 × 2 × 2 = 176400.
            byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
            stream.Write(subChunk2, 0, 4);
        }

        private static byte[] ConvertClipToWav(AudioClip audioClip)
        {
            if (audioClip == null)
            {
                Debug.LogError("AudioClip is null.");
                return null;
            }

            float[] samples = new float[audioClip.samples * audioClip.channels];
            audioClip.GetData(samples, 0);

            // Convert to 16-bit PCM
            short[] intData = new short[samples.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                // Clamping first makes out-of-range floats saturate, so -1 maps to -32767 and +1
                // maps to 32767.
                intData[i] = (short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // The header always states 16000 Hz, whatever the clip's own frequency. The last
                // argument receives the sample data's byte count.
                WriteWavHeader(stream, audioClip.channels, 16000, intData.Length * sizeof(short));

                // Write audio data
                foreach (short sample in intData)
                {
                    stream.Write(BitConverter.GetBytes(sample), 0, sizeof(short));
                }

                return stream.ToArray();
            }
        }

        private static void WriteWavHeader(Stream stream, int channels, int sampleRate, int byteRate)
        {
            // leaveOpen keeps the MemoryStream usable after the writer is disposed, so samples can
            // follow the header. With UTF-8 encoding, each four-letter char array writes exactly
            // four bytes.
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, leaveOpen: true))
            {
                // RIFF chunk descriptor
                writer.Write(new char[] { 'R', 'I', 'F', 'F' });
                writer.Write(36 + byteRate); // File size - 8
                writer.Write(new char[] { 'W', 'A', 'V', 'E' });

                // fmt sub-chunk
                writer.Write(new char[] { 'f', 'm', 't', ' ' });
                writer.Write(16); // Chunk size (16 for PCM)
                writer.Write((short)1); // Audio format (1 = PCM)
                writer.Write((short)channels); // Number of channels
                writer.Write(sampleRate); // Sample rate
                writer.Write(sampleRate * channels * 2); // Byte rate
                writer.Write((short)(channels * 2)); // Block align
                writer.Write((short)16); // Bits per sample

                // data sub-chunk
                writer.Write(new char[] { 'd', 'a', 't', 'a' });
                writer.Write(byteRate); // Data size
            }
        }
    }
}
