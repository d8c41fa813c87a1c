/*
 * Exposes a settings frame's change notification as an event without parameters and opens a link
 * button's target through Process.Start.
 */
using System;
using System.Windows.Forms;

using Gtk;

namespace Velbebex {
	internal sealed class SettingsFrame : Frame, ISettingsNotifier {

		#region ISettingsNotifier Members
		public event Action SettingsChanged;
		private void OnSettingsChanged(object sender, EventArgs e)
		{
			if (SettingsChanged != null)
				SettingsChanged();
		}
		#endregion

		private void OnManualSettingsRed(LinkButton button, string link) {
			System.Diagnostics.Process.Start(link);
		}  
	}
}
