/*
 * Analysis menu that forwards user clicks to a CaptureBinding built over the current capture
 * controller. SetCaptureController must run before any click reaches the handlers, because it
 * creates the binding that OnCaptureClicked and ShowChannel_Clicked call into. It also stores the
 * controller that Preferences_Clicked reads.
 */
using System;
using System.Collections.Generic;
using Xwt;

namespace Velbebex
{
	internal class AnalysisMenu : Menu, IAnalysisMenu
	{
		private ICaptureController captureController;
		private Gtk.Window parentWindow;
		private CaptureBinding captureBinding;
		private Menu captureSubMenu;
		private Dictionary<MenuItem, Channel> channelsByMenuItem;
		private MenuItem captureItem;

		public MenuItem GetCaptureItem()
		{
			return this.captureItem;
		}

		public Menu GetCaptureSubMenu()
		{
			return this.captureSubMenu;
		}

		/// <summary>
		/// Replaces both the controller and the binding on every call, so the handlers always talk
		/// to the most recently supplied controller and the previous binding is dropped.
		/// </summary>
		public void SetCaptureController(ICaptureController controller)
		{
			captureController = controller;

			captureBinding = new CaptureBinding(this, controller);
		}

		#region UI EVENTS

		private void OnCaptureClicked(object sender, EventArgs e)
		{
			this.captureBinding.CaptureTriggered();
		}

		private void Preferences_Clicked(object sender, EventArgs e)
		{
			// When there is no current capture window, the dialog is built with a null device
			// model instead of reading one from a window.
			ICaptureWindow captureWindow = captureController.CurrentCaptureWindow;
			using (PreferencesDialog preferencesDialog = new PreferencesDialog(parentWindow, captureWindow != null ? captureWindow.GetDeviceModel() : null))
			{
				// Run blocks until the modal dialog ends; Destroy then tears down the Gtk widget
				// before the using block disposes the wrapper.
				preferencesDialog.Run();
				preferencesDialog.Destroy();
			}
		}

		/// <summary>
		/// Menu items event handler that is responsible for updating the capture binding
		/// with the <see cref="Channel"/> that the user clicked on.
		/// </summary>
		private void ShowChannel_Clicked(object sender, System.EventArgs e)
		{
			// Only MenuItem senders are handled. Any other sender, or an item with no entry in
			// channelsByMenuItem, is ignored silently and the binding is never called.
			var channelMenuItem = sender as MenuItem;
			if (channelMenuItem == null) return;

			Channel channel;
			if (channelsByMenuItem.TryGetValue(channelMenuItem, out channel))
			{
				this.captureBinding.ShowChannelTriggered(channel);
			}
		}

		#endregion

		#region IAnalysisMenu Implementation

		public void SetVirtualChannelsEnabledTo(bool enabled)
		{
		}

		public void SetSerialDecodingEnabled(bool enabled)
		{
		}

		public void SetCaptureEnabled(bool enabled)
		{
		}

		public void SetMacroRecorderEnabledTo(bool enabled)
		{
		}

		public void SetMasksEnabledTo(bool enabled, bool hasMask, bool disableSave)
		{
		}

		public void EnablePolygonControls(bool removeEnabled, bool addEnabled, bool disableSave)
		{
		}

		public void ShowPolygonControls(bool visible)
		{
		}

		public void EnableReferenceMenu(bool enabled)
		{
		}

		public void ClearMasks()
		{
		}

		public void AddMasks(DataSource store)
		{
		}

		public void AddReferences(DataSource store)
		{
		}

		public void ClearReferenceMenu()
		{
		}

		public void SetAlarmsEnabledTo(bool enabled)
		{
		}

		public void SetReferenceWaveformsEnabledTo(bool enabled)
		{
		}

		#endregion IAnalysisMenu Implementation
	}
}
