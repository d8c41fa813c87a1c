/*
 * Builds the DSP tab of the channel options: the low-pass filter view in row 0 and the
 * resolution-enhancement view in row 1. The view locator creates each from its view model's
 * runtime type, and only when that view model is present. Both child views are registered for
 * disposal with the panel.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions.Tabs;

namespace GarraRioViews
{
	internal sealed class ChannelDspPanel : Grid
	{
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		public ChannelDspPanel(ChannelOptionsPanelDspTabViewModel vm)
		{
			this.MarginTop = 10;
			this.MarginLeft = 10;
			
			var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

			if (vm.LowPassFilterOptionViewModel != null)
			{
				var lowPassFilterOptionView = viewLocator.CreateView(vm.LowPassFilterOptionViewModel.GetType(),
					vm.LowPassFilterOptionViewModel) as Widget;
				_disposable.Add(lowPassFilterOptionView);
				this.Attach(lowPassFilterOptionView, 0, 0, 1, 1);
			}

			if (vm.ResEnhanceOptionViewModel != null)
			{
				var resEnhanceOptionView = viewLocator.CreateView(vm.ResEnhanceOptionViewModel.GetType(),
					vm.ResEnhanceOptionViewModel) as Widget;
				// A 14-pixel top margin separates this view from the low-pass filter view above
				// it.
				resEnhanceOptionView.MarginTop = 14;
				_disposable.Add(resEnhanceOptionView);
				this.Attach(resEnhanceOptionView, 0, 1, 1, 1);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _disposable.Dispose();
			base.Dispose(disposing);
		}
	}
}
