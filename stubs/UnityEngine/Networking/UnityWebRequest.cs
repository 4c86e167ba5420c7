// Stand-in for the Unity engine (UnityEngine.Networking): not Unity's code, only the members this project calls. File paths and file:// URLs are read from disk, http(s) goes through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Dispose does nothing in this stub, whereas Unity's releases the request and, by default, its
    /// download and upload handlers.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient();
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm formData)
            => new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] });

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        public AsyncOperation SendWebRequest()
        {
            var task = Send();
            return new AsyncOperation(() => task.IsCompleted, () =>
            {
                var (code, data, err) = task.Result;
                responseCode = code;
                downloadHandler?.Receive(data ?? new byte[0]);
                error = err;
                result = err == null ? Result.Success : code >= 400 ? Result.ProtocolError : Result.ConnectionError;
                isDone = true;
            });
        }

        async Task<(long, byte[], string)> Send()
        {
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.IsFile)
                {
                    var path = uri?.IsFile == true ? uri.LocalPath : url;
                    return File.Exists(path) ? (0, File.ReadAllBytes(path), null) : (0, null, "Cannot connect to destination host");
                }
                var msg = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in m_Headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    {
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var resp = await s_Client.SendAsync(msg);
                var body = await resp.Content.ReadAsByteArrayAsync();
                int code = (int)resp.StatusCode;
                return (code, body, code >= 400 ? $"HTTP/1.1 {code} {resp.ReasonPhrase}" : null);
            }
            catch (Exception e) { return (0, null, e.InnerException?.Message ?? e.Message); }
        }

        public void Dispose() { }
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes) => data = bytes;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string m_Url;
        /// <summary>
        /// The audioType argument is ignored, and the clip always comes from WavDecoder; Unity
        /// decodes the bytes by the AudioType it is given.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Url = url; }
        public AudioClip audioClip { get; private set; }
        internal override void Receive(byte[] bytes) { base.Receive(bytes); audioClip = WavDecoder.Decode(bytes, Path.GetFileNameWithoutExtension(m_Url)); }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType), null);
    }
}
