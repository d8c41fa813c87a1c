/*
 * Builds the probes tab of the channel options. A left column holds the connect-probe and
 * probe-option views, and the right side holds the probe management view; a SliderLayout combines
 * the two. The same SliderHostScroller instance is passed both to the probe-option view as it is
 * created and to the SliderLayout. All three created views are disposed with the panel.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions.Tabs;
using GarraRio.GTK.Helpers;
using System.Collections.Concurrent;
using Velbebex.MVVM.Base;

namespace GarraRioViews
{
	internal sealed class ChannelProbesPanel : VBox
	{
		readonly Widget _rightBox;
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		public ChannelProbesPanel(ChannelOptionsPanelProbesTabViewModel vm)
		{
			var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

			this.WidthRequest = 182;
			this.MarginLeft = 9;

			// LEFT
			var velbebexConnectProbeView = viewLocator.CreateView(vm.VelbebexConnectProbeViewModel.GetType(),
				vm.VelbebexConnectProbeViewModel) as Widget;
			var sliderHostScroller = new SliderHostScroller();

			// The extra argument hands the shared scroller to the probe-option view when it is
			// created.
			var probeOptionView = viewLocator.CreateView(vm.ProbeOptionViewModel.GetType(), vm.ProbeOptionViewModel, sliderHostScroller) as Widget;

			var leftBox = new VBox
			{
				MarginTop = 10,
				MarginBottom = 10,
				Vexpand = true,
				Valign = Align.Fill
			};
			leftBox.PackStart(velbebexConnectProbeView, true, true, 0);
			leftBox.PackStart(probeOptionView, true, true, 0);

			// RIGHT
			_rightBox = viewLocator.CreateView(vm.ManageProbesViewModel.GetType(), vm.ManageProbesViewModel) as Widget;

			// The left views go with the panel too, so that a closed panel's probe list no longer
			// follows the probe (and scrolls a list that is gone).
			_disposable.Add(velbebexConnectProbeView);
			_disposable.Add(probeOptionView);
			// The cast with as gives null when the locator does not return a Widget, so sizing and
			// disposal registration happen only for a real view. The right side gets the same
			// 182-pixel width as the panel.
			if (_rightBox != null)
			{
				_rightBox.WidthRequest = 182;
				_rightBox.MarginRight = 9;
				_disposable.Add(_rightBox);
			}

			var hbox = new SliderLayout(leftBox, _rightBox, sliderHostScroller);
			this.PackStart(hbox, true, true, 0);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _disposable.Dispose();
			base.Dispose(disposing);
		}
	}
}
