/*
 * Stacks three Spectrum bins option views in one column: window function, bins number and current
 * settings info. Each is created by the IoC-resolved IViewLocator from the matching property of
 * SpectrumBinsConfigViewModel. Each one after the first gets a 16-pixel top margin, and all three
 * are tracked in _disposables for release in Dispose.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Spectrum;
using System.Reactive.Disposables;

namespace GarraRioViews
{
    /// <summary>
    /// Container class to display Spectrum Bins configuration.
    /// </summary>
    sealed class SpectrumBinsConfigView : Grid
    {
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly SpectrumBinsConfigViewModel _spectrumBinsConfigVm;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public SpectrumBinsConfigView(SpectrumBinsConfigViewModel spectrumBinsConfigVm)
        {
            _spectrumBinsConfigVm = spectrumBinsConfigVm;
            SetupChildViews();
        }
        
        private void SetupChildViews()
        {
            // Main Grid
            Valign = Align.Start;
            Vexpand = true;
            Halign = Align.Fill;
            Hexpand = false;
            MarginTop = 10;
            MarginLeft = 9;
            ColumnHomogeneous = true;

            // The runtime type of the property's value, not its declared type, selects which view
            // CreateView builds.
            var gtkSpectrumSpectrumWindowFunction = _viewLocator.CreateView(_spectrumBinsConfigVm.SpectrumWindowFunctionViewModel.GetType(), _spectrumBinsConfigVm.SpectrumWindowFunctionViewModel) as Gtk.Widget;
            _disposables.Add(gtkSpectrumSpectrumWindowFunction);

            var gtkSpectrumBinsNumber = _viewLocator.CreateView(_spectrumBinsConfigVm.SpectrumBinsNumberViewModel.GetType(), _spectrumBinsConfigVm.SpectrumBinsNumberViewModel) as Gtk.Widget;
            // If the located view is not a Gtk.Widget, the as cast gives null and setting
            // MarginTop throws.
            gtkSpectrumBinsNumber.MarginTop = 16;
            _disposables.Add(gtkSpectrumBinsNumber);

            var gtkSpectrumCurrentSettingsInfo = _viewLocator.CreateView(_spectrumBinsConfigVm.SpectrumCurrentSettingsInfoViewModel.GetType(), _spectrumBinsConfigVm.SpectrumCurrentSettingsInfoViewModel) as Gtk.Widget;
            gtkSpectrumCurrentSettingsInfo.MarginTop = 16;
            _disposables.Add(gtkSpectrumCurrentSettingsInfo);

            // Every child spans the single column, so that column is as wide as the widest child's
            // request.
            Attach(gtkSpectrumSpectrumWindowFunction, 0, 0, 1, 1);
            Attach(gtkSpectrumBinsNumber, 0, 1, 1, 1);
            Attach(gtkSpectrumCurrentSettingsInfo, 0, 2, 1, 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }       
    }
}
