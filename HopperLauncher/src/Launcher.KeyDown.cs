using System.Linq;

namespace HopperLauncher
{
	// Partial complement to Launcher.cs: KeyDown handler for the URL textbox.
	public partial class Launcher: System.Windows.Forms.Form
	{
		private void OnUrlTextKeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			// Enter launches only when the box holds non-blank text; blank text is ignored.
			if (e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				// Prevent the system from beeping on Enter for multiline textbox
				e.Handled = true;
				e.SuppressKeyPress = true;

				var url = url_text.Text.Trim();
				if (!string.IsNullOrEmpty(url))
				{
					// Reuse existing launch logic: simulate button click
					launch_button.PerformClick();
					// The handler reads the text before it awaits anything, so clearing it here
					// does not lose the URL.
					url_text.Clear();
				}
			}
		}
	}
}
