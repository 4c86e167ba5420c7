/*
 * Checks the launcher against a real pipe, a real registry key and real child processes. One
 * static constructor starts a single Launcher on an STA UI thread, as Program.Main does, and waits
 * for its pipe server and registry lookup to log. Tests then send length-prefixed JSON frames over
 * the named pipe, change the registry's viewer command, or drive controls by reflection. The
 * launcher's private log queue is the main signal: a test counts a line before acting and waits
 * for the count to grow. Test parallelization is off because all tests share the launcher, the
 * pipe and the key.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HopperLauncher;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HopperLauncher.Tests
{
    // The launcher keeps its window, log and pipe server in statics, so every test shares one
    // Launcher, started as Program.Main starts it: on its own UI thread (under Xvfb), whose Load
    // runs Utility.Run.
    public class LauncherTests
    {
        static readonly Launcher s_Launcher;
        static readonly bool s_StartedOwnServer;

        /// <summary>
        /// Runs once, before the first test, so the launcher exists for every test.
        /// </summary>
        static LauncherTests()
        {
            // The launcher starts the registry's viewer command on start; none is run here.
            using var noCommand = ViewerCommand(null);
            // Load is raised once the window is shown on the UI thread. The wait gives it up to 10
            // s.
            var created = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                var launcher = new Launcher();
                launcher.Load += (s, e) => created.Set();
                Application.Run(launcher);
            }) { IsBackground = true };
            // Windows Forms needs an STA thread to run its message loop.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            created.Wait(10000);
            s_Launcher = Launcher.Instance;
            WaitForLog("Server: waiting for client...");
            // Records whether this launcher owns the pipe. Without that line another launcher
            // already holds the pipe, and L1 fails.
            s_StartedOwnServer = Count("No existing HopperLauncher found") > 0;
            // The key was removed by noCommand, so the launcher's startup run of the viewer
            // command must log this line. noCommand puts the old value back when the constructor
            // ends.
            WaitForLog("Registry value not found");
        }

        sealed class Restore : IDisposable
        {
            public Action Action;
            public void Dispose() => Action();
        }

        // Sets the viewer's command line in the registry (null: none) until the result is disposed,
        // which puts back the one there was before.
        static IDisposable ViewerCommand(string command)
        {
            var root = Microsoft.Win32.Registry.ClassesRoot;
            // This is the default value of hopper\cmd_x, or null when the key is absent; it is
            // restored later.
            var previous = root.OpenSubKey(@"hopper\cmd_x")?.GetValue(null);
            void Set(object value)
            {
                // Null removes the whole hopper key. With throwOnMissingSubKey false, an absent
                // key is no error, so restoring an absent value works too.
                if (value == null) root.DeleteSubKeyTree("hopper", false);
                else root.CreateSubKey(@"hopper\cmd_x").SetValue(null, value);
            }
            Set(command);
            return new Restore { Action = () => Set(previous) };
        }

        // Writes an executable shell script.
        static string Script(string path, string body)
        {
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            // chmod is awaited so the script is executable before anything runs it.
            System.Diagnostics.Process.Start("chmod", $"+x \"{path}\"").WaitForExit();
            return path;
        }

        static string[] Log()
        {
            var queue = (System.Collections.Generic.Queue<string>)typeof(Launcher)
                .GetField("m_LogQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s_Launcher);
            // The queue is copied under its own lock, so the test reads a consistent snapshot.
            lock (queue) return queue.ToArray();
        }

        /// <summary>
        /// Counts lines that contain the text, not occurrences within a line.
        /// </summary>
        static int Count(string text) => Log().Count(l => l.Contains(text));

        // Waits until the log holds the text more often than `before` times.
        static void WaitForLog(string text, int before = 0)
        {
            // Up to 100 tries 50 ms apart, about 5 s.
            for (int i = 0; i < 100 && Count(text) <= before; i++) Thread.Sleep(50);
            Assert.True(Count(text) > before, "log lacks: " + text);
        }

        static NamedPipeClientStream Connect()
        {
            var client = new NamedPipeClientStream(".", Program.PIPE_NAME, PipeDirection.InOut, PipeOptions.Asynchronous);
            client.Connect(5000);
            return client;
        }

        static void Send(Stream stream, string command, string data)
        {
            // Each frame is a 4-byte length in BitConverter's byte order followed by UTF-8 JSON
            // with Id, Command and Data. On little-endian machines a 50-byte payload is preceded
            // by 50, 0, 0, 0.
            var payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { Id = Guid.NewGuid(), Command = command, Data = data }));
            stream.Write(BitConverter.GetBytes(payload.Length), 0, 4);
            stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }

        static Data.Request Receive(Stream stream)
        {
            var len = new byte[4];
            // Read may return fewer bytes than asked, so both the length and the payload are read
            // in loops until complete.
            for (int read = 0; read < 4;) read += stream.Read(len, read, 4 - read);
            var payload = new byte[BitConverter.ToInt32(len, 0)];
            for (int read = 0; read < payload.Length;) read += stream.Read(payload, read, payload.Length - read);
            return JsonConvert.DeserializeObject<Data.Request>(Encoding.UTF8.GetString(payload));
        }

        [Fact]
        public void L1_StartServesThePipeAndASecondStartForwardsItsArgs()
        {
            Assert.True(s_StartedOwnServer);
            var disconnects = Count("Portal Hopper disconnected");

            using (var viewer = Connect())
            {
                var registrations = Count("Received command: CMD_REGISTER_HOPPER");
                // Registering makes this connection the viewer that forwarded commands reach.
                Send(viewer, Program.CMD_REGISTER_HOPPER, null);
                WaitForLog("Received command: CMD_REGISTER_HOPPER", registrations);

                // A second launcher finds the server, hands it its command line as CMD_RUN_WITH_ARGS
                // and exits; the server passes it on to the viewer.
                var second = System.Diagnostics.Process.Start("mono", $"\"{new Uri(typeof(Launcher).Assembly.CodeBase).LocalPath}\" \"file:///a b.vrml\"");
                // Receive blocks until the server forwards. The second launcher's argument arrives
                // as CMD_OPEN_VRML, unchanged, spaces included.
                var forwarded = Receive(viewer);
                Assert.Equal(Program.CMD_OPEN_VRML, forwarded.Command);
                Assert.Equal("file:///a b.vrml", forwarded.Data);
                Assert.True(second.WaitForExit(20000));
            }
            // Disposing the client closes the connection, which the server must log as a
            // disconnect.
            WaitForLog("Portal Hopper disconnected", disconnects);
        }

        [Fact]
        public void L2_RunHopperStartsTheRegistryCommandWithTheArgument()
        {
            // The space in the directory name checks that paths with spaces survive the quoting.
            var dir = Path.Combine(Path.GetTempPath(), "hopper launcher " + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var output = Path.Combine(dir, "args.txt");
            var script = Script(Path.Combine(dir, "viewer.sh"), $"for a in \"$@\"; do echo \"$a\" >> '{output}'; done");
            try
            {
                // %1 stands for the URL. The script writes each argument on its own line, so
                // exactly two lines prove the URL stayed one argument despite its space.
                using var command = ViewerCommand($"\"{script}\" --url %1");
                Assert.True(Registry.RunHopper("file:///a b.vrml"));
                for (int i = 0; i < 100 && !File.Exists(output); i++) Thread.Sleep(50);
                // The extra 200 ms lets the script finish writing after the file first appears.
                Thread.Sleep(200);
                Assert.Equal(new[] { "--url", "file:///a b.vrml" }, File.ReadAllLines(output));

                using (ViewerCommand(null))
                    Assert.False(Registry.RunHopper("x"));
                Assert.Contains(Log(), l => l.Contains("Registry value not found"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void L3_PipeCommandsReachTheRegisteredViewer()
        {
            var disconnects = Count("Portal Hopper disconnected");
            using (var viewer = Connect())
            {
                var registrations = Count("Received command: CMD_REGISTER_HOPPER");
                Send(viewer, Program.CMD_REGISTER_HOPPER, null);
                WaitForLog("Received command: CMD_REGISTER_HOPPER", registrations);
                using (var other = Connect())
                {
                    // A second, unregistered connection sends the command; the server passes it on
                    // to the registered viewer.
                    Send(other, Program.CMD_RUN_WITH_ARGS, "x");
                    var request = Receive(viewer);
                    Assert.Equal(Program.CMD_OPEN_VRML, request.Command);
                    Assert.Equal("x", request.Data);

                    Send(other, "CMD_NONSENSE", null);
                    WaitForLog("Server: Unknown command: CMD_NONSENSE");
                }
            }
            WaitForLog("Portal Hopper disconnected", disconnects);

            // A viewer that sends what is not JSON loses its registration with its connection.
            disconnects = Count("Portal Hopper disconnected");
            using (var viewer = Connect())
            {
                var registrations = Count("Received command: CMD_REGISTER_HOPPER");
                Send(viewer, Program.CMD_REGISTER_HOPPER, null);
                WaitForLog("Received command: CMD_REGISTER_HOPPER", registrations);
                var payload = Encoding.UTF8.GetBytes("not json");
                viewer.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                viewer.Write(payload, 0, payload.Length);
                viewer.Flush();
                WaitForLog("Portal Hopper disconnected", disconnects);
            }
        }

        [Fact]
        public void L4_LogKeepsTheLast100LinesAndClearLogEmptiesIt()
        {
            for (int i = 0; i < 150; i++) s_Launcher.LogMessage("line " + i);
            var log = Log();
            Assert.Equal(100, log.Length);
            Assert.EndsWith("line 50", log[0]);
            Assert.EndsWith("line 149", log[99]);

            var clear = (Button)typeof(Launcher).GetField("clearButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s_Launcher);
            // Controls belong to the UI thread, so the click runs there through Invoke.
            s_Launcher.Invoke(new Action(clear.PerformClick));
            Assert.Empty(Log());
        }

        static string RepoRoot([CallerFilePath] string thisFile = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", ".."));

        static void WaitForFile(string path, string text, int count)
        {
            // Up to 600 tries 50 ms apart, about 30 s. The file must hold the text more than count
            // times.
            for (int i = 0; i < 600 && (!File.Exists(path) || File.ReadAllText(path).Split(new[] { text }, StringSplitOptions.None).Length <= count); i++) Thread.Sleep(50);
            Assert.True(File.Exists(path) && File.ReadAllText(path).Split(new[] { text }, StringSplitOptions.None).Length > count, path);
        }

        [Fact]
        public void V5_TheLaunchButtonStartsTheViewerWhichOpensForwardedUrls()
        {
            var dir = Path.Combine(Path.GetTempPath(), "hopper-v5-" + Guid.NewGuid().ToString("N"));
            var output = Path.Combine(dir, "out");
            // The builder runs as a separate dotnet process and gets up to 120 s to write
            // Harbor.vrml and its zip.
            var builder = System.Diagnostics.Process.Start("dotnet", $"\"{RepoRoot()}/examples/Builder/bin/Debug/net10.0/Builder.dll\" \"{RepoRoot()}/examples/Builder/SampleLocation/Locations/Harbor\" \"{output}\" \"{output}\"");
            Assert.True(builder.WaitForExit(120000) && builder.ExitCode == 0);
            var vrml = Path.Combine(output, "Harbor.vrml");

            var viewerLog = Path.Combine(dir, "viewer.log");
            // exec replaces the shell with the viewer. The viewer gets the script's arguments plus
            // --frames 3600, and all its output goes to viewer.log.
            var script = Script(Path.Combine(dir, "viewer.sh"), $"exec dotnet \"{RepoRoot()}/examples/PortalHopper/bin/Debug/net10.0/PortalHopper.dll\" \"$@\" --frames 3600 > \"{viewerLog}\" 2>&1");
            try
            {
                using var command = ViewerCommand($"\"{script}\" %1");
                var registrations = Count("Received command: CMD_REGISTER_HOPPER");
                // The URL box is filled and the launch button clicked on the UI thread, just as a
                // user would.
                s_Launcher.Invoke(new Action(() =>
                {
                    var field = typeof(Launcher).GetField("url_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    ((TextBox)field.GetValue(s_Launcher)).Text = vrml;
                    ((Button)typeof(Launcher).GetField("launch_button", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s_Launcher)).PerformClick();
                }));
                // The first greeting shows the viewer opened the location; registration shows it
                // connected back to the launcher.
                WaitForFile(viewerLog, "Hello from the location logic", 1);
                WaitForLog("Received command: CMD_REGISTER_HOPPER", registrations);

                // A second launcher started with the url forwards it; the running viewer opens it.
                var second = System.Diagnostics.Process.Start("mono", $"\"{new Uri(typeof(Launcher).Assembly.CodeBase).LocalPath}\" \"{vrml}\"");
                Assert.True(second.WaitForExit(20000));
                // A second greeting means the running viewer opened the URL forwarded by the
                // second launcher.
                WaitForFile(viewerLog, "Hello from the location logic", 2);
            }
            finally
            {
                // pkill -f matches every process whose command line contains the temporary
                // directory, which stops the viewer the script started.
                System.Diagnostics.Process.Start("pkill", $"-f {dir}").WaitForExit();
            }
        }
    }
}
