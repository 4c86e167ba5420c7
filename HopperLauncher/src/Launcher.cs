/*
 * The main window, which also serves as a process-wide singleton: the constructor publishes itself
 * and a new PipeServer through static properties that PipeServer, Registry and Utility use to log
 * and to reach the window. Load then hands control to Utility.Run. Any thread may call LogMessage.
 * It appends to a capped queue under a lock and repaints the list on the UI thread. The launch
 * button runs Registry.RunHopper on a worker thread. MinimizeWindow and NormalizeWindow post their
 * change to the UI thread when called from elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HopperLauncher
{
	public partial class Launcher: Form
	{
		public static PipeServer LauncherServer => m_LauncherServer;
		public static Launcher Instance => m_Instance;
		/// <summary>
		/// Read by PipeServer when Hopper registers; the constructor checks the box, so minimizing
		/// is on by default.
		/// </summary>
		public static bool WantMinimizeOnConnect => m_Instance.minimizeCheckButton.Checked;

		/// <summary>
		/// Caps the queue: the 101st message evicts the oldest, so the view never shows more than
		/// 100 lines.
		/// </summary>
		const int MaxLogEntries = 100;
		private readonly Queue<string> m_LogQueue = new Queue<string>();

		public Launcher()
		{
			InitializeComponent();
			ConfigureLogWindow();

			// Must be set before Load fires, because Utility.Run, PipeServer and Registry all log
			// through Launcher.Instance.
			m_Instance = this;
			m_LauncherServer = new PipeServer();

			m_Instance.minimizeCheckButton.Checked = true;
		}

		// Configure the log ListView as a single-column layout.
		private void ConfigureLogWindow()
		{
			if (logWindow == null)
				return;

			logWindow.View = View.Details;
			logWindow.Columns.Clear();
			// empty header so it displays nothing
			logWindow.Columns.Add(string.Empty, -2, HorizontalAlignment.Left);
			logWindow.HeaderStyle = ColumnHeaderStyle.None;
			logWindow.FullRowSelect = false;
			logWindow.MultiSelect = false;
			logWindow.Scrollable = true;
		}

		private void Launcher_Load( object sender, EventArgs e )
		{
			// Utility.Run is async void and returns to this handler at its first await. It later
			// either forwards the arguments to a running launcher and exits, or starts the pipe
			// server and launches Hopper.
			Utility.Run();

			LogMessage("Launcher loaded.");
		}

		public void MinimizeWindow()
		{
			// Before the handle exists, or after disposal, the request is dropped; the inner check
			// covers disposal between posting and running.
			if (IsDisposed || !IsHandleCreated)
				return;

			if (InvokeRequired)
			{
				BeginInvoke(new Action(() =>
				{
					if (!IsDisposed)
						WindowState = FormWindowState.Minimized;
				}));
			}
			else
			{
				WindowState = FormWindowState.Minimized;
			}
		}

		public void NormalizeWindow()
		{
			if (IsDisposed || !IsHandleCreated)
				return;

			if (InvokeRequired)
			{
				BeginInvoke(new Action(() =>
				{
					if (!IsDisposed)
						WindowState = FormWindowState.Normal;
				}));
			}
			else
			{
				WindowState = FormWindowState.Normal;
			}
		}

		private async void LaunchButtonClick( object sender, EventArgs e )
		{
			// Disabled until the finally block below, so the button cannot start a second launch
			// while one is pending.
			launch_button.Enabled = false;
			var previousCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;

			// An empty trimmed string reaches RunHopper as "no argument".
			var launchUrl = Instance.url_text.Text?.Trim();
			if (launchUrl.Length > 0)
			{
				LogMessage($"Launch requested with URL: {Instance.url_text.Text.Trim()}");
			}
			else
			{
				LogMessage("Launch requested with no URL.");
			}

			try
			{
				// Run blocking work on a background thread so UI stays responsive
				var success = await Task.Run(() => Registry.RunHopper(launchUrl));

				if (!success)
				{
					LogMessage("Failed to run Hopper.");
				}
				else
				{
					LogMessage("Hopper started successfully.");
				}
			}
			catch (Exception ex)
			{
				LogMessage($"Exception when launching Hopper: {ex.Message}");
			}
			finally
			{
				// Restored in finally, so a throwing RunHopper still leaves the button usable.
				this.Cursor = previousCursor;
				launch_button.Enabled = true;
			}
		}

		// Thread-safe, non-flicker log method. Keeps only the last MaxLogEntries messages.
		public void LogMessage( string message )
		{
			if (message == null)
				return;

			var entry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {message}";

			// Same lock as UpdateLogWindowInternal's enumeration; enqueuing during that foreach
			// from another thread would throw.
			lock (m_LogQueue)
			{
				m_LogQueue.Enqueue(entry);
				while (m_LogQueue.Count > MaxLogEntries)
					m_LogQueue.Dequeue();
			}

			// Apply update safely on UI thread
			UpdateLogWindow();
		}

		private void UpdateLogWindow()
		{
			if (logWindow == null || logWindow.IsDisposed)
				return;

			// Pipe and worker threads post the repaint with BeginInvoke, so the caller is not
			// blocked.
			if (logWindow.InvokeRequired)
			{
				logWindow.BeginInvoke(new Action(() => UpdateLogWindowInternal()));
			}
			else
			{
				UpdateLogWindowInternal();
			}
		}

		private void UpdateLogWindowInternal()
		{
			if (logWindow == null || logWindow.IsDisposed)
				return;

			// Single column, no header, flicker-free
			logWindow.BeginUpdate();
			try
			{
				// Rebuilt from the queue each time rather than appended, so entries evicted by the
				// cap vanish from the view too.
				logWindow.Items.Clear();

				lock (m_LogQueue)
				{
					foreach (var item in m_LogQueue)
					{
						var li = new ListViewItem(item);
						logWindow.Items.Add(li);
					}
				}

				if (logWindow.Items.Count > 0)
				{
					// Scrolls to the newest entry.
					logWindow.Items[logWindow.Items.Count - 1].EnsureVisible();
				}

				// autosize column to fill client width (no header shown)
				if (logWindow.Columns.Count > 0)
				{
					logWindow.Columns[0].Width = -2;
				}
			}
			finally
			{
				logWindow.EndUpdate();
			}
		}

		private void OnClearLog( object sender, EventArgs e )
		{
			m_LogQueue.Clear();

			UpdateLogWindow();
		}

		/// <summary>
		/// Both statics are assigned once, in the constructor.
		/// </summary>
		private static Launcher m_Instance;
		private static PipeServer m_LauncherServer;
	}
}
