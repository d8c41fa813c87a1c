/*
 * Builds the waveform navigator options panel from eight sub view models. Each one is turned into
 * a widget by the IViewLocator resolved from the default IoC container, registered for disposal as
 * soon as it is made, and attached on its own row of a three-column homogeneous grid that becomes
 * the panel content. The only binding is the localized title; no row changes visibility after
 * layout.
 */
using Velbebex.ViewModels.OptionsPanel;
using GLib;
using Gtk;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace GarraRioViews {
	internal sealed class WaveformNavigatorOptionsPanelView : OptionsPanelViewBase<WaveformNavigatorOptionsPanelViewModel> {
		readonly WaveformNavigatorOptionsPanelViewModel viewModel;
		readonly CompositeDisposable disposables = new CompositeDisposable();
		readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
		public WaveformNavigatorOptionsPanelView (WaveformNavigatorOptionsPanelViewModel vm) : base(vm, false) {
			viewModel = vm;
			this.BuildLayout();
			this.BindViewModel();
			viewModel.Invalidate();
		}
		void BuildLayout () {
			// Valign Start with Vexpand false keeps the rows packed at the top instead of
			// stretched over the panel height.
			var grid = new Gtk.Grid() {
				 Hexpand = true,
				 Vexpand = false,
				 Halign = Gtk.Align.Fill,
				 Valign = Gtk.Align.Start,
				 ColumnHomogeneous = true,
				 MarginTop = 12,
				 MarginBottom = 10,
				 MarginLeft = 8,
				 MarginRight = 5
			};
			// Views are made in a different order from their rows: maxBuffersView is created third
			// but placed in row 5.
			var thumbnailSizeView = this.viewLocator.CreateView(this.viewModel.ThumbnailSizeViewModel.GetType(), new object[] { this.viewModel.ThumbnailSizeViewModel }) as Widget;
			this.disposables.Add(thumbnailSizeView);
			var thumbnailFilterView = this.viewLocator.CreateView(this.viewModel.ThumbnailFilterViewModel.GetType(), new object[] { this.viewModel.ThumbnailFilterViewModel }) as Widget;
			this.disposables.Add(thumbnailFilterView);
			var maxBuffersView = this.viewLocator.CreateView(this.viewModel.MaxBuffersViewModel.GetType(), new object[] { this.viewModel.MaxBuffersViewModel }) as Widget;
			this.disposables.Add(maxBuffersView);
			var captureTimeVisibilityView = this.viewLocator.CreateView(this.viewModel.CaptureTimeVisibilityOptionViewModel.GetType(), new object[] { this.viewModel.CaptureTimeVisibilityOptionViewModel }) as Widget;
			this.disposables.Add(captureTimeVisibilityView);
			var triggerTimestampView = this.viewLocator.CreateView(this.viewModel.TriggerTimestampViewModel.GetType(), new object[] { this.viewModel.TriggerTimestampViewModel }) as Widget;
			this.disposables.Add(triggerTimestampView);
			var exportTriggerTimestampsView = this.viewLocator.CreateView(this.viewModel.ExportTriggerTimestampsViewModel.GetType(), new object[] { this.viewModel.ExportTriggerTimestampsViewModel }) as Widget;
			this.disposables.Add(exportTriggerTimestampsView);
			var waveformOverlayView = this.viewLocator.CreateView(this.viewModel.WaveformOverlayViewModel.GetType(), new object[] { this.viewModel.WaveformOverlayViewModel }) as Widget;
			this.disposables.Add(waveformOverlayView);
			var capturePlaybackView = this.viewLocator.CreateView(this.viewModel.CapturePlaybackViewModel.GetType(), new object[] { this.viewModel.CapturePlaybackViewModel }) as Widget;
			this.disposables.Add(capturePlaybackView);
			// Arguments are column, row, width, height; rows 0 to 7 each take one view in the
			// order attached here.
			grid.Attach(thumbnailSizeView, 0, 0, 3, 1);
			grid.Attach(thumbnailFilterView, 0, 1, 3, 1);
			grid.Attach(captureTimeVisibilityView, 0, 2, 3, 1);
			grid.Attach(triggerTimestampView, 0, 3, 3, 1);
			// The export row spans two of the three columns, so column 2 of row 4 stays empty.
			grid.Attach(exportTriggerTimestampsView, 0, 4, 2, 1);
			grid.Attach(maxBuffersView, 0, 5, 3, 1);
			grid.Attach(waveformOverlayView, 0, 6, 3, 1);
			grid.Attach(capturePlaybackView, 0, 7, 3, 1);
			// The grid is handed to OptionsPanelViewBase directly, with no slider around it.
			this.SetContent(grid);
		}
		void BindViewModel () {
			// The title reuses the "Toolbars.WaveformNavigator.Label" key; the binding's
			// disposable is kept until Dispose.
			this.disposables.Add(this.Localize(() => this.Title, "Toolbars.WaveformNavigator.Label"));
		}
		/// <summary>
		/// Views and the title binding are released first, then the base panel.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (disposing) {
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
