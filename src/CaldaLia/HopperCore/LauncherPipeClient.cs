using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using CaldaLia.Managers;

namespace CaldaLia.HopperCore
{
    /// <summary>
    /// Connects to the launcher's pipe when a launcher runs, registers this viewer there and opens
    /// each vrml the launcher sends. Messages are a 4-byte length, then UTF-8 JSON {Id, Command, Data}.
    /// </summary>
    public class LauncherPipeClient : MonoBehaviour
    {
        private const string PIPE_NAME = "HOPPER_LAUNCHER_PIPE";
        private const string CMD_REGISTER_HOPPER = "CMD_REGISTER_HOPPER";
        private const string CMD_OPEN_VRML = "CMD_OPEN_VRML";

        private class Request
        {
            public Guid Id;
            public string Command;
            public string Data;
        }

        private readonly ConcurrentQueue<string> m_UrlsToOpen = new ConcurrentQueue<string>();
        private NamedPipeClientStream m_Pipe;

        private void Start()
        {
            m_Pipe = new NamedPipeClientStream(".", PIPE_NAME, PipeDirection.InOut);
            Task.Run(Listen);
        }

        /// <summary>
        /// Runs off the main thread; the urls are opened in Update.
        /// </summary>
        private void Listen()
        {
            try
            {
                m_Pipe.Connect(1000);
                Write(new Request { Id = Guid.NewGuid(), Command = CMD_REGISTER_HOPPER });
                Debug.Log("Registered with the launcher.");
                while (true)
                {
                    var request = JsonConvert.DeserializeObject<Request>(Encoding.UTF8.GetString(Read(BitConverter.ToInt32(Read(4), 0))));
                    if (request.Command == CMD_OPEN_VRML && !string.IsNullOrEmpty(request.Data))
                        m_UrlsToOpen.Enqueue(request.Data);
                }
            }
            catch (TimeoutException)
            {
                // no launcher runs
            }
            catch (ObjectDisposedException)
            {
                // the viewer closed the pipe itself
            }
            catch (IOException)
            {
                Debug.Log("Launcher connection closed.");
            }
        }

        private byte[] Read(int length)
        {
            byte[] buffer = new byte[length];
            m_Pipe.ReadExactly(buffer);
            return buffer;
        }

        private void Write(Request request)
        {
            byte[] payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            m_Pipe.Write(BitConverter.GetBytes(payload.Length));
            m_Pipe.Write(payload);
            m_Pipe.Flush();
        }

        private void Update()
        {
            while (m_UrlsToOpen.TryDequeue(out string url))
                HopperRoot.Get<PortalManager>().LoadPortal(url);
        }

        private void OnDestroy()
        {
            m_Pipe?.Dispose();
        }
    }
}
