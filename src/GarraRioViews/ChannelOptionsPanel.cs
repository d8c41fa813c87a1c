/*
 * Builds the channel options page as a ten-row grid with one option sub-view per row. The
 * IoC-resolved view locator creates each sub-view from the matching child view model. Each
 * sub-view is kept in one CompositeDisposable and attached at a fixed row. The page view model is
 * invalidated only after every child view exists, and disposing the panel disposes all of them.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Tabs;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;
using Disposable = System.Reactive.Disposables.Disposable;
using Task = System.Threading.Tasks.Task;

// ReSharper disable HeapView.CanAvoidClosure

namespace GarraRioViews
{
	internal sealed class ChannelOptionsPanel : Grid
	{
		private readonly ChannelOptionsPanelVerticalTabViewModel _viewModel;

		private readonly System.Reactive.Disposables.CompositeDisposable _disposables =
			new System.Reactive.Disposables.CompositeDisposable();

		/// <summary>
		/// Resolved once per panel when the field initializer runs, which is before the constructor
		/// body, so it is ready for BuildLayout.
		/// </summary>
		private readonly IViewLocator _viewLocator =
			VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

		public ChannelOptionsPanel(ChannelOptionsPanelVerticalTabViewModel vm)
		{
			_viewModel = vm;
			BuildLayout();
			// Called after BuildLayout, so all child views have been created before the view model
			// refreshes.
			_viewModel.Invalidate();
		}

		private void BuildLayout()
		{
			Hexpand = true;
			Vexpand = true;
			Halign = Align.Fill;
			Valign = Align.Fill;
			// Equal-width columns let the three-column grid express partial widths. A span of 3
			// fills the row, and a span of 2 takes two thirds of it.
			ColumnHomogeneous = true;
			RowSpacing = 15;
			// Each view is located by the runtime type of its view model. The as cast yields null
			// when the created view is not a GTK Widget.
			var enabledView = _viewLocator.CreateView(_viewModel.EnabledViewModel.GetType(), _viewModel.EnabledViewModel) as Widget;
			var rangeView = _viewLocator.CreateView(_viewModel.RangeOptionsViewModel.GetType(), _viewModel.RangeOptionsViewModel) as Widget;
			var analogOffsetView = _viewLocator.CreateView(_viewModel.AnalogOffsetOptionViewModel.GetType(), _viewModel.AnalogOffsetOptionViewModel) as Widget;
			var bandwidthFilterView = _viewLocator.CreateView(_viewModel.BandwidthFilterOptionViewModel.GetType(), _viewModel.BandwidthFilterOptionViewModel, 0) as Widget;
			var couplingView = _viewLocator.CreateView(_viewModel.CouplingOptionViewModel.GetType(), _viewModel.CouplingOptionViewModel, 0) as Widget;
			var invertView = _viewLocator.CreateView(_viewModel.InvertOptionViewModel.GetType(), _viewModel.InvertOptionViewModel) as Widget;
			var htPickupProbeModeView = _viewLocator.CreateView(_viewModel.ChannelHtPickupProbeModeViewModel.GetType(), _viewModel.ChannelHtPickupProbeModeViewModel) as Widget;
			var zeroOffsetView = _viewLocator.CreateView(_viewModel.ChannelZeroOffsetViewModel.GetType(), _viewModel.ChannelZeroOffsetViewModel) as Widget;
			var frequencyCountingView = _viewLocator.CreateView(_viewModel.ChannelFrequencyCountingViewModel.GetType(), _viewModel.ChannelFrequencyCountingViewModel) as Widget;
			var accelerometerAxisView = _viewLocator.CreateView(_viewModel.ChannelAccelerometerAxisSelectViewModel.GetType(), _viewModel.ChannelAccelerometerAxisSelectViewModel) as Widget;
			// A null view is replaced by Disposable.Empty because CompositeDisposable.Add rejects
			// null. The composite therefore always receives an IDisposable.
			_disposables.Add(enabledView ?? Disposable.Empty);
			_disposables.Add(rangeView ?? Disposable.Empty);
			_disposables.Add(analogOffsetView ?? Disposable.Empty);
			_disposables.Add(bandwidthFilterView ?? Disposable.Empty);
			_disposables.Add(couplingView ?? Disposable.Empty);
			_disposables.Add(invertView ?? Disposable.Empty);
			_disposables.Add(htPickupProbeModeView ?? Disposable.Empty);
			_disposables.Add(zeroOffsetView ?? Disposable.Empty);
			_disposables.Add(frequencyCountingView ?? Disposable.Empty);
			_disposables.Add(accelerometerAxisView ?? Disposable.Empty);
			// Rows follow display order, not creation order: coupling sits in row 2 and the
			// bandwidth filter in row 4. Invert and analog offset span only two of the three
			// columns.
			Attach(enabledView,
				0, 0, 3, 1);
			Attach(rangeView,
				0, 1, 3, 1);
			Attach(couplingView,
				0, 2, 3, 1);
			Attach(invertView,
				0, 3, 2, 1);
			Attach(bandwidthFilterView,
				0, 4, 3, 1);
			Attach(analogOffsetView,
				0, 5, 2, 1);
			Attach(htPickupProbeModeView,
				0, 6, 3, 1);
			Attach(zeroOffsetView,
				0, 7, 3, 1);
			Attach(frequencyCountingView,
				0, 8, 3, 1);
			Attach(accelerometerAxisView,
				0, 9, 3, 1);
			MarginTop = 10;
			MarginBottom = 10;
			MarginLeft = 10;
			MarginRight = 2;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
