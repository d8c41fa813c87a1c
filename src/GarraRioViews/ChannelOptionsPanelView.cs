/*
 * Builds the channel options panel as a tray with four tabs: vertical, probes, DSP and display.
 * Each tab holds a view resolved from the matching sub-view-model. A static lastChannel field
 * remembers the label of the last clicked tab, so a newly built panel reopens on that tab. Each
 * tab click is also reported to the view model's TabSelected command by name. The panel colour
 * follows the channel colour, and the title and content text are bound to localized and
 * channel-name values.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace GarraRioViews
{
	internal sealed class ChannelOptionsPanelView : OptionsPanelViewBase<ChannelOptionsPanelViewModel>
	{
		private static readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> (VelbebexIoC.DefaultInstanceName);
		private static readonly IOptionsPanelService optionsPanelService = VelbebexIoC.Default.Resolve<IOptionsPanelService> (VelbebexIoC.DefaultInstanceName);
		private readonly ChannelOptionsPanelViewModel viewModel;
		private OptionsPanelTabTray tabControl;
		private readonly CompositeDisposable compositeDisposable = new CompositeDisposable ();
		/// <summary>
		/// Holds the label text of the last clicked tab. Because it is static, it outlives each
		/// panel instance and is shared by all of them.
		/// </summary>
		private static string lastChannel;


		public ChannelOptionsPanelView (ChannelOptionsPanelViewModel vm) : base (vm, true)
		{
			this.viewModel = vm;

			this.BuildView ();
			this.BindWidgets ();
			this.viewModel.Invalidate ();
		}


		private void BuildView ()
		{
			Widget verticalTabCtrl = viewLocator.CreateView (this.viewModel.VerticalTabViewModel.GetType (), this.viewModel.VerticalTabViewModel) as Widget;
			this.compositeDisposable.Add (verticalTabCtrl);

			Widget probesTabCtrl = viewLocator.CreateView (this.viewModel.ProbesTabViewModel.GetType (), this.viewModel.ProbesTabViewModel) as Widget;
			this.compositeDisposable.Add (probesTabCtrl);

			Widget dspTabCtrl = viewLocator.CreateView (this.viewModel.DspTabViewModel.GetType (), this.viewModel.DspTabViewModel) as Widget;
			this.compositeDisposable.Add (dspTabCtrl);

			Widget displayTabCtrl = viewLocator.CreateView (this.viewModel.DisplayTabViewModel.GetType (), this.viewModel.DisplayTabViewModel) as Widget;
			this.compositeDisposable.Add (displayTabCtrl);

			#region TabControl

			this.tabControl = new OptionsPanelTabTray (null)
			{
				WidthRequest = base.WidthRequest,
			};

			this.tabControl.AddTab ("Toolbars.ChannelVerticalTabOptionLabel", "IconsImages.TabIcons_ChannelVertical_alpha_152x72", verticalTabCtrl, true);
			this.tabControl.AddTab ("Toolbars.ChannelProbeTabOptionLabel", "IconsImages.TabIcons_ChannelProbes_alpha_152x72", probesTabCtrl, false);
			this.tabControl.AddTab ("Toolbars.ChannelDSPTabOptionLabel", "IconsImages.TabIcons_ChannelDsp_alpha_152x72", dspTabCtrl, true);
			this.tabControl.AddTab ("Toolbars.ChannelDisplayTabOptionLabel", "IconsImages.TabIcons_ChannelDisplay_alpha_152x72", displayTabCtrl, true);
			// Selects the tab whose label matches lastChannel. If no tab matches, for example when
			// lastChannel is "" or null, the first tab is selected instead.
			this.tabControl.SelectTab (this.tabControl.Tabs.FirstOrDefault (t => t.LabelText == lastChannel) ?? this.tabControl.Tabs[0]);

			this.SetContent (this.tabControl);

			// The TabSelected event is wrapped as an observable. Disposing the subscription
			// through the composite runs the remove lambda, which detaches the handler.
			this.compositeDisposable.Add (Observable
				.FromEvent<Action<OptionsPanelTabButton>, OptionsPanelTabButton> (
					action => this.tabControl.TabSelected += action,
					action => this.tabControl.TabSelected -= action)
				.Subscribe (OnTabClick));

			this.compositeDisposable.Add (this.tabControl);
			#endregion

			// PanelColor is kept in step with the view model's ChannelColor for as long as this
			// binding lives.
			this.compositeDisposable.Add (this.AttachPropertyUp (this.viewModel, () => this.PanelColor, () => this.viewModel.ChannelColor));
		}


		private void BindWidgets ()
		{
			this.compositeDisposable.Add (this.Localize (() => this.Title, "Toolbars.ChannelOptionsPopupHeading", x => string.Format (x, "")));
			this.compositeDisposable.Add (this.viewModel.AttachMethodUp (() => this.viewModel.ChannelName, x => this.ContentText = x));
		}


		private void OnTabClick (OptionsPanelTabButton tab)
		{
			if (this.tabControl == null)
				return;

			lastChannel = tab.LabelText;

			// The tab's position in the tray picks the name to send. For example, a click on the
			// third tab gives index 2, which sends "ChannelOptionsPanelDSPTab". An index of -1 or
			// above 3 leaves tabName null, and no command runs.
			int tabIndex = this.tabControl.Tabs.IndexOf (tab);
			string tabName = null;

			switch (tabIndex)
			{
				case 0: // Vertical
					tabName = "ChannelOptionsPanelVerticalTab";
					break;

				case 1: // Probes
					tabName = "ChannelOptionsPanelProbesTab";
					break;

				case 2: // DSP
					tabName = "ChannelOptionsPanelDSPTab";
					break;

				case 3: // Display
					tabName = "ChannelOptionsPanelDisplayTab";
					break;
			}

			if (tabName != null)
				this.viewModel.TabSelected.Execute (tabName);
		}


		protected override void Dispose (bool disposing)
		{
			// When the service is missing or its current view model is not a channel options
			// panel, the remembered tab is cleared, so the next channel panel opens on the first
			// tab. If a channel panel is still current, the remembered tab is kept.
			if (optionsPanelService?.CurrentViewModel is not ChannelOptionsPanelViewModel)
				lastChannel = "";

			if (disposing)
				this.compositeDisposable.Dispose ();

			base.Dispose (disposing);
		}
	}
}
