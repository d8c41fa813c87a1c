/*
 * Builds the display tab of the channel options as a grid of child views. The view locator creates
 * each one from the runtime type of an optional child view model, and a view is skipped when its
 * view model is null. Name and colour share the first row, and the axis scale and deskew views
 * each take a row below. Every child view that is added is disposed with the panel.
 */
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Tabs;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using System.Reactive.Disposables;
using Velbebex.MVVM.Resources;
using System.Reactive.Linq;
using Velbebex.Helpers.TypeConverters;

namespace GarraRioViews
{
	internal sealed class ChannelDisplayPanel : Grid
	{
		private readonly ChannelOptionsPanelDisplayTabViewModel _vm;
		private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		public ChannelDisplayPanel(ChannelOptionsPanelDisplayTabViewModel vm)
		{
			_vm = vm;
			Init();
			_vm.Invalidate();
		}

		private void Init()
		{
			this.MarginTop = 10;
			this.MarginLeft = 10;
			this.ColumnHomogeneous = true;

			if (_vm.ChannelNameViewModel != null)
			{
				var channelNameView = _viewLocator.CreateView(_vm.ChannelNameViewModel.GetType(),
					_vm.ChannelNameViewModel) as Widget;
				_disposable.Add(channelNameView);
				// The name view takes columns 0 to 2 of row 0 and the colour view takes columns 3
				// to 5. With homogeneous columns the two get equal widths.
				this.Attach(channelNameView, 0, 0, 3, 1);
			}

			if (_vm.ChannelColourViewModel != null)
			{
				var channelColourView = _viewLocator.CreateView(_vm.ChannelColourViewModel.GetType(),
										_vm.ChannelColourViewModel) as Widget;
				_disposable.Add(channelColourView);
				this.Attach(channelColourView, 3, 0, 3, 1);
			}

			if (_vm.AxisScaleDisplayTabViewModel != null)
			{
				var axisScaleView = _viewLocator.CreateView(_vm.AxisScaleDisplayTabViewModel.GetType(),
										_vm.AxisScaleDisplayTabViewModel) as Widget;

				// A null axis-scale view returns from Init, so the deskew view that follows is not
				// added either.
				if (axisScaleView == null) return;
				axisScaleView.MarginTop = 15;
				_disposable.Add(axisScaleView);
				this.Attach(axisScaleView, 0, 1, 4, 1);
			}

			if (_vm.ChannelDeskewViewModel != null)
			{
				var channelDeskewView = _viewLocator.CreateView(_vm.ChannelDeskewViewModel.GetType(),
										_vm.ChannelDeskewViewModel) as Widget;

				if (channelDeskewView == null) return;
				// A 15-pixel top margin separates this row from the axis-scale row above it.
				channelDeskewView.MarginTop = 15;
				_disposable.Add(channelDeskewView);
				this.Attach(channelDeskewView, 0, 2, 4, 1);
			}

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _disposable.Dispose();
			base.Dispose(disposing);
		}
	}
}
