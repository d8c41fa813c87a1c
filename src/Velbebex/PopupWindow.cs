/*
 * Manages a popup tool window tied to a persistence configuration. It places the popup just below
 * the capture controls and keeps the view model's shown state in step with opening, hiding and
 * closing.
 */
using System;

using Gtk;
using Gdk;

using Velbebex.MVVM;
using Velbebex.GarraRio;

namespace Velbebex 
{
	internal partial class PopupWindow : ToolWindowBase, IPopupView
	{
		public IMeasurable Button
		{
			get
			{ 
				return ViewModel.CurrentPersistenceConfiguration;
			}
		}

		private void Show_CaptureWindowTopLeft(object sender, EventArgs e)
		{
			// When the view model is already shown, only its owner is refreshed; otherwise it is
			// opened.
			if (ViewModel.Shown) {
				ViewModel.SetOwner (GetOwner ());
			} else {
				ViewModel.Open ();
			}

			Gtk.Window captureWindow = CaptureButtonContainer;

			int x, y;
			captureWindow.GetPosition (out x, out y);
			// Example: capture window at (100, -5), button Left 40, controls Top 10 and Height 30
			// gives a popup at (140, 40).
			if (y < 0) {
				y = 0;
			}

			Gtk.Widget relativeButton = ViewModel.CurrentPersistenceConfiguration as Gtk.Widget;
			if (relativeButton != null) {
				x += relativeButton.Allocation.Left;
			}

			y += (CaptureControlsContainer.Allocation.Top + CaptureControlsContainer.Allocation.Height);

			base.ShowAll ();
			base.Move (x, y);
			base.OnShown ();
		}

		public void HidePopup()
		{
			ViewModel.Hide ();
			Hide ();
		}

		public void ResetRunningFlag()
		{
			ViewModel.CompletedCapture();
		}
		public void CloseWindow(bool visible)
		{
			// The visibility flag is recorded before the host window is destroyed and disposed.
			ViewModel.Shown = visible;
			HostWindow.Destroy ();
			HostWindow.Dispose ();
		}

		private CheckBoxItem AddWidget(string widgetName, int tag)
		{
			return new CheckBoxItem (widgetName) { Tag = tag };
		}
	}
}
