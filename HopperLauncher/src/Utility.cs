using System.IO.Pipes;
using Newtonsoft.Json;
using System.Text;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HopperLauncher
{
	class Utility
	{
		private static void LogMessage( string msg ) => Launcher.Instance.LogMessage(msg);

		/// <summary>
		/// async void: callers cannot await it or catch its exceptions.
		/// </summary>
		public static async void Run()
		{
			// Build a single-line command arguments string from Environment.GetCommandLineArgs() (skip exe path).
			var joinedArgs = string.Empty;
			var args = Environment.GetCommandLineArgs();
			if (args != null && args.Length > 1)
				joinedArgs = string.Join(" ", args.Skip(1));

			// Try to forward our command-line args to any existing server (probe + send)
			// ForwardToExistingServer sends the joinedArgs to the remote server.
			var forwardedOk = await ForwardToExistingServer(joinedArgs, 500);
			if (forwardedOk)
			{
				LogMessage("Existing instance found — forwarded my args. Exiting.");
				// Exits once the arguments are written, without waiting for a reply from the other
				// launcher.
				Application.Exit();
				return;
			}

			// No existing server. Start our own PipeServer and act as the server.
			//    We will record our pipe path and run server-side logic (including waiting for Hopper registration).
			LogMessage("No existing HopperLauncher found — starting my own server...");

			// Start pipe server in background. It will log everything (requests received).
			Launcher.LauncherServer.RunAsync();	// Intentionally un-awaited

			// Existing logic continues (RunHopper, etc.) — still pass joinedArgs when invoking Hopper (RunHopper accepts arg)
			Registry.RunHopper(joinedArgs);
		}

		private static async Task<bool> ForwardToExistingServer( string args, int timeoutMs = 500 )
		{
			try
			{
				// Try connecting to an existing server with a short timeout.
				var client = new NamedPipeClientStream(
					".",
					"HOPPER_LAUNCHER_PIPE",
					PipeDirection.InOut,
					PipeOptions.Asynchronous);

				var cts = new CancellationTokenSource(timeoutMs);

				// Connect (this will throw on timeout or failure)
				await client.ConnectAsync(timeoutMs, cts.Token);

				// Build request: ask the server to run the Hopper with our cmd args.
				var req = new Data.Request
				{
					Id = Guid.NewGuid(),
					Command = Program.CMD_RUN_WITH_ARGS,
					Data = args
				};
				var json = JsonConvert.SerializeObject(req);
				var payload = Encoding.UTF8.GetBytes(json);
				var lenBytes = BitConverter.GetBytes(payload.Length);

				await client.WriteAsync(lenBytes, 0, lenBytes.Length, cts.Token);
				await client.WriteAsync(payload, 0, payload.Length, cts.Token);
				await client.FlushAsync(cts.Token);

				return true;
			}
			catch (OperationCanceledException oce)
			{
				LogMessage($"Probe/send canceled: {oce.Message}");
				return false;
			}
			catch (TimeoutException)
			{
				LogMessage($"Timeout: there is no other launcher present.");
				// no server listening or handshake timed out -- treat as no existing server
				return false;
			}
			catch (Exception ex)
			{
				LogMessage($"Probe/send failed: {ex.Message}");
				return false;
			}
		}

	}
}
