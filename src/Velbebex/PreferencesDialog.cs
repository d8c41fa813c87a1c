/*
 * The dialog buttons drive the presenter: OK applies and closes only if the presenter then reports
 * CanClose, Cancel closes without applying, and Apply applies and then closes regardless.
 */
#region Using Directives
using System;
using Gtk;
#endregion

namespace Velbebex
{
	internal partial class PreferencesDialog : Gtk.Dialog, IPreferencesDialog
	{
		private void OnOkClicked (object c, System.EventArgs other) {
			IDialogPresenter p = presenter;
			p.Apply ();
			
			// CanClose is read after Apply; when it is false the dialog stays open.
			if (presenter.CanClose)
				Destroy ();
		}
		
		private void OnCancelClicked (object c, System.EventArgs other) {
			Destroy ();
		}

		private void OnApplyClicked (object c, System.EventArgs other)
		{
			presenter.Apply ();
			
			Destroy ();
		}
		
		public void SetMaxRecentFiles (int value)
		{
		}
		
		public void SetDefaultPrintText (string str, string str2, string str3, System.Drawing.Image image)
		{
		}
		
		public void SetDeviceRecordMode (bool value)
		{
		}
		
		public bool ApplyEnabled {
			get {
				return applyEnabled;
			}
			
			set {
				applyEnabled = value;
			}
		}
	}
}
