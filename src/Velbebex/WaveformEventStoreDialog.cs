/*
 * Dialog for a WaveformEventStoreViewModel. When realized, it binds configEditor, frames
 * configContainer, adds Ok and Close buttons, and fills the container with one ConfigurationRow
 * per configuration. Every PropertyChanged from the view model rebuilds all the rows, and only an
 * Ok response commits the view model.
 */
using System.ComponentModel;
using Gtk;
using Velbebex.Interfaces;
using Velbebex.Interfaces.Resources;
using Velbebex.WaveformEvents.Model;
using Velbebex.WaveformEvents.ViewModel;

namespace Velbebex
{
	internal partial class WaveformEventStoreDialog : Gtk.Dialog, IViewModelBinding<WaveformEventStoreViewModel<IWaveformEvent>>
	{
		public WaveformEventStoreViewModel<IWaveformEvent> ViewModel
		{
			get { return viewModelBacking; }
			set { viewModelBacking = value; }
		}

		protected override void OnRealized()
		{
			Title = localizer2.GetString(ResourceBundles.Desktop, ResourceIds.dcGraphSelect, true);
			ViewModel.PropertyChanged += PropertiesChangedHandler;
			configEditor.Bind(ViewModel);
			VBox.PackStart(configEditor, false, false, 5);

			var configsFrame = new Frame(localizer2.GetString(ResourceBundles.Desktop, ResourceIds.dcChannels, true));
			configsFrame.Add(configContainer);
			VBox.PackStart(configsFrame, false, false, 5);

			AddButton(Common.Controls.Properties.Resources.__n3750e03a0135a49769112a84, ResponseType.Ok);
			AddButton(Common.Controls.Properties.Resources.__nc1f2b4b3c8d9f1c2cb5cc969, ResponseType.Close);

			// This is the initial fill, since no PropertyChanged has fired yet and the container
			// would otherwise stay empty.
			PropertiesChangedHandler();
			base.OnRealized();
		}

		private void PropertiesChangedHandler()
		{
			// Every old row is destroyed before the new ones are packed, so rows do not pile up
			// across rebuilds.
			Widget[] widgets = configContainer.Children;
			for (int i = 0; i < widgets.Length; ++i)
			{
				widgets[i].Destroy();
				widgets[i].Dispose();
			}
			foreach (var config in ViewModel.Configurations)
			{
				var current = new ConfigurationRow(config, ViewModel, localizer2);
				configContainer.PackStart(current, false, false, 5);
			}
			this.ShowAll();
		}

		protected override void OnResponse(ResponseType response_id)
		{
			switch (response_id)
			{
				case Gtk.ResponseType.Ok:
					ViewModel.Commit();
					break;
				default:
					break;
			}
			base.OnResponse(response_id);
		}

		/// <summary>
		/// Any property name triggers the full rebuild.
		/// </summary>
		private void PropertiesChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			PropertiesChangedHandler();
		}
	}
}
