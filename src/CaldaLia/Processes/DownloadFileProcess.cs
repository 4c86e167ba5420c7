/*
 * Runs as a Process coroutine, so its status comes from the base class. A failed request logs the
 * error, sets ERROR and stops before anything is written. Otherwise the missing folders are
 * created, the body is written, and Process.Run then marks the process Success.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace CaldaLia.Processes
{
    /// <summary>
    /// Fetches a file from a path or url and writes it to the given path.
    /// </summary>
    public class DownloadFileProcess : Process
    {
        private readonly string m_Url;
        private readonly string m_FilePath;

        public DownloadFileProcess(string url, string filePath) : base("Download " + url)
        {
            m_Url = url;
            m_FilePath = filePath;
        }

        protected override IEnumerator ProcessFunc()
        {
            using (UnityWebRequest request = UnityWebRequest.Get(m_Url))
            {
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError($"Could not download {m_Url}: {request.error}");
                    // Setting ERROR here stops Process.Run from later replacing Running with
                    // Success.
                    m_Status = ProcessStatus.ERROR;
                    yield break;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(m_FilePath));
                File.WriteAllBytes(m_FilePath, request.downloadHandler.data);
            }
        }
    }
}
