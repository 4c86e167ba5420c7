/*
 * Named-pipe server for launcher clients and the Hopper process. RunAsync accepts connections in a
 * loop, and each connection reads framed messages (a 4-byte length, then UTF-8 JSON of a Request)
 * and dispatches them through ProcessCommand. A register command marks that connection as the
 * Hopper's, held in a static shared by all connections. A run command from another client is then
 * relayed to that stream as an open-VRML request with the same framing. When the Hopper's
 * connection ends, the static is cleared and the launcher window is restored.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HopperLauncher
{
    public class PipeServer
    {
        /// <summary>
        /// Requires Launcher.Instance to be set before any server method runs.
        /// </summary>
        private static void LogMessage(string msg) => HopperLauncher.Launcher.Instance.LogMessage(msg);

        public PipeServer()
        {
        }

        public async Task RunAsync(CancellationToken cancellationToken = default)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // A fresh instance per iteration, so each client gets its own stream; the instance
                // limit lets several stay open at once.
                var serverStream = new NamedPipeServerStream(
                    Program.PIPE_NAME, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

                LogMessage("Server: waiting for client...");

                try
                {
                    // Cancellation while waiting disposes the unused instance and ends the loop.
                    await serverStream.WaitForConnectionAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    try { serverStream.Dispose(); } catch { }
                    break;
                }

                LogMessage("Server: client connected.");

                // Not awaited: the call returns at its first await, and the loop creates the next
                // instance at once. Clients are therefore served concurrently, and the next log
                // line appears before the connection ends.
                HandleConnection(serverStream, cancellationToken);

                LogMessage("Server: HandleConnection returned.");
            }
        }

        private async Task HandleConnection(NamedPipeServerStream serverStream, CancellationToken cancellationToken)
        {
            try
            {
                // A null from ReadMessageAsync (close, truncation or non-positive length) also
                // ends the loop.
                while (!cancellationToken.IsCancellationRequested && serverStream.IsConnected)
                {
                    var requestJson = await ReadMessageAsync(serverStream, cancellationToken);

                    if (requestJson == null)
                    {
                        break; // client closed; the finally block unregisters the viewer
                    }

                    // Malformed JSON throws and falls to the general catch, ending this
                    // connection. A JSON null yields a null request, which ProcessCommand rejects.
                    var request = Newtonsoft.Json.JsonConvert.DeserializeObject<Data.Request>(requestJson);
                    ProcessCommand(request, serverStream, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // Clearing the static here means the finally block no longer matches this stream,
                // so on this path the window is not restored.
                if (serverStream == s_HopperStream)
                {
                    LogMessage("Portal Hopper connection cancelled");
                    s_HopperStream = null;
                }
                else
                    LogMessage("Connection cancelled");
            }
            catch (EndOfStreamException)
            {
                LogMessage("end of stream");
            }
            catch (Exception ioEx)
            {
                // Pipe is being closed: client closed the pipe while we were reading
                if (ioEx.HResult == unchecked((int)0x800700E8))
                {
                    LogMessage("Client disconnected (broken pipe).");
                }
                else
                {
                    LogMessage($"IO error: {ioEx.Message} (HRESULT=0x{ioEx.HResult:X8})");
                }
            }
            finally
            {
                // Only the registered Hopper connection clears the shared stream and restores the
                // window.
                if (serverStream == s_HopperStream)
                {
                    LogMessage("Portal Hopper disconnected");
                    s_HopperStream = null;
                    Launcher.Instance.NormalizeWindow();
                }
                try
                {
                    // Disconnect and Dispose each swallow their own errors, so Dispose runs even
                    // if Disconnect fails.
                    if (serverStream.IsConnected)
                    {
                        try { serverStream.Disconnect(); } catch { }
                    }
                }
                finally
                {
                    // Dispose to free kernel resources safely
                    try { serverStream.Dispose(); } catch { }
                }
            }
        }

        /// <summary>
        /// Reads one frame: 4 length bytes in BitConverter's machine byte order, then that many
        /// payload bytes. Returns null if the stream closes mid-frame.
        /// </summary>
        private static async Task<string> ReadMessageAsync( NamedPipeServerStream stream, CancellationToken ct )
        {
            byte[] lenBuf = new byte[4];
            int read = 0;

            // Read exactly 4 bytes for length
            while (read < 4)
            {
                int r = await stream.ReadAsync(lenBuf, read, 4 - read, ct);
                if (r == 0) return null; // client closed gracefully
                read += r;
            }

            int length = BitConverter.ToInt32(lenBuf, 0);
            // A zero or negative length is treated like a close, which ends the caller's loop.
            if (length <= 0) return null;

            // Read exactly `length` bytes for payload, growing the buffer only as data arrives
            using (var payload = new MemoryStream())
            {
                // Caps the buffer at 81920, so a large declared length does not allocate up front.
                // For example, length 100000 reads at most 81920 bytes, then 18080.
                byte[] chunk = new byte[Math.Min(length, 81920)];
                int remaining = length;

                while (remaining > 0)
                {
                    int r = await stream.ReadAsync(chunk, 0, Math.Min(chunk.Length, remaining), ct);
                    if (r == 0) return null; // client closed unexpectedly
                    payload.Write(chunk, 0, r);
                    remaining -= r;
                }

                // GetBuffer avoids a copy; only the first Length bytes are valid.
                return System.Text.Encoding.UTF8.GetString(payload.GetBuffer(), 0, (int)payload.Length);
            }
        }

        /// <summary>
        /// async void: callers do not wait, and a failed write is only logged. Uses the same
        /// framing as ReadMessageAsync.
        /// </summary>
        private async void SendRequestToHopper( Data.Request request )
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
            var payload = System.Text.Encoding.UTF8.GetBytes(json);
            var lenBytes = BitConverter.GetBytes(payload.Length);

            try
            {
                await s_HopperStream.WriteAsync(lenBytes, 0, lenBytes.Length);
                await s_HopperStream.WriteAsync(payload, 0, payload.Length);
                await s_HopperStream.FlushAsync();
            }
            catch (Exception ex)
            {
                LogMessage($"SendRequestToHopper: write failed: {ex.Message}");
            }
        }

        private void ProcessCommand(Data.Request request, NamedPipeServerStream serverStream, CancellationToken cancellationToken)
        {
            LogMessage($"Server: Received command: {request?.Command}");

            if (string.IsNullOrEmpty(request?.Command))
            {
                LogMessage("Server: Invalid response (no command).");
                return;
            }

            // Upper-cased before matching, so the command's case does not matter against the
            // upper-case constants.
            switch (request.Command.ToUpper())
            {
                case Program.CMD_RUN_WITH_ARGS:
                    {
                        // With no Hopper registered, the request is dropped. Otherwise its Data is
                        // passed on unchanged under a new Id.
                        if (s_HopperStream != null)
                        {
                            var newRequest = new Data.Request
                                { Id = Guid.NewGuid(), Command = Program.CMD_OPEN_VRML, Data = request?.Data };
                            SendRequestToHopper(newRequest);

                            LogMessage($"ProcessCommand: sent request: {newRequest.Command}");
                        }
                        break;
                    }

                case Program.CMD_REGISTER_HOPPER:
                    {
                        // A later registration replaces the earlier stream; the last registrant
                        // wins.
                        s_HopperStream = serverStream;
                        // Runs on the pipe's thread; MinimizeWindow posts the change to the UI
                        // thread.
                        if (Launcher.WantMinimizeOnConnect) Launcher.Instance.MinimizeWindow();
                        break;
                    }

                default:
                    {
                        LogMessage($"Server: Unknown command: {request.Command}");
                        break;
                    }
            }
        }

        private static Guid s_HopperGuid = Guid.Empty;
        /// <summary>
        /// Shared by every connection handler; set by register, cleared when that connection ends.
        /// </summary>
        private static NamedPipeServerStream s_HopperStream = null;
    }
}
