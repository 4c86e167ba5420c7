// Stand-in for the Unity engine (UnityEngine.AudioType, WWW, WWWForm, Microphone): not Unity's code, only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    // Makes an AudioClip from 16-bit PCM WAV bytes; other formats give a clip without samples.
    static class WavDecoder
    {
        public static AudioClip Decode(byte[] b, string name)
        {
            if (b == null || b.Length < 44 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF")
                return AudioClip.Create(name, 0, 1, 44100, false);
            int channels = BitConverter.ToInt16(b, 22), rate = BitConverter.ToInt32(b, 24), pos = 12;
            while (pos + 8 <= b.Length && Encoding.ASCII.GetString(b, pos, 4) != "data") pos += 8 + BitConverter.ToInt32(b, pos + 4);
            int len = Math.Min(BitConverter.ToInt32(b, pos + 4), b.Length - pos - 8) / 2;
            var samples = new float[len];
            for (int i = 0; i < len; i++) samples[i] = BitConverter.ToInt16(b, pos + 8 + i * 2) / 32768f;
            var clip = AudioClip.Create(name, len / Math.Max(channels, 1), channels, rate, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }

    // The old one-shot download: reads a file:// URL at once.
    public class WWW
    {
        readonly string m_Url;
        public WWW(string url) { m_Url = url; }
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            var path = new Uri(m_Url).LocalPath;
            return WavDecoder.Decode(File.Exists(path) ? File.ReadAllBytes(path) : null, Path.GetFileNameWithoutExtension(path));
        }
    }

    // multipart/form-data body.
    public class WWWForm
    {
        readonly string m_Boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
        readonly MemoryStream m_Body = new MemoryStream();

        /// <summary>
        /// This form is always multipart, even with text fields only; Unity's WWWForm sends
        /// application/x-www-form-urlencoded unless binary data has been added.
        /// </summary>
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "multipart/form-data; boundary=" + m_Boundary };

        void Part(string header, byte[] content)
        {
            var head = Encoding.UTF8.GetBytes($"--{m_Boundary}\r\n{header}\r\n\r\n");
            m_Body.Write(head);
            m_Body.Write(content);
            m_Body.Write(Encoding.UTF8.GetBytes("\r\n"));
        }
        public void AddField(string fieldName, string value) => Part($"Content-Disposition: form-data; name=\"{fieldName}\"", Encoding.UTF8.GetBytes(value));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
            Part($"Content-Disposition: form-data; name=\"{fieldName}\"; filename=\"{fileName}\"\r\nContent-Type: {mimeType}", contents);
        public byte[] data
        {
            get
            {
                var end = Encoding.UTF8.GetBytes($"--{m_Boundary}--\r\n");
                var all = new byte[m_Body.Length + end.Length];
                m_Body.ToArray().CopyTo(all, 0);
                end.CopyTo(all, m_Body.Length);
                return all;
            }
        }
    }

    // No audio device: never records.
    public static class Microphone
    {
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) => AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
        public static void End(string deviceName) { }
        /// <summary>
        /// Gives false even just after Start, whereas Unity reports true while a device is
        /// recording; Start here returns a silent clip of lengthSec times frequency samples.
        /// </summary>
        public static bool IsRecording(string deviceName) => false;
        public static int GetPosition(string deviceName) => 0;
    }
}
