/*
 * Stacks five Spectrum axis option views in a single grid, one per row. Each child is created by
 * the IoC-resolved IViewLocator from a sub view model of SpectrumAxisConfigViewModel, and that sub
 * view model's runtime type selects the view. The constructor builds the rows, calls Invalidate on
 * the view model, and then calls ShowAll so the located children are shown along with the grid.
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
    /// Container class to display Spectrum Y and X axis settings.
    /// </summary>
    sealed class SpectrumAxisConfigView : Grid
    {
        /// <summary>
        /// This is resolved from the default container when the view is constructed. CreateView
        /// receives each sub view model's type and instance.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly SpectrumAxisConfigViewModel _spectrumConfigVm;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        public SpectrumAxisConfigView(SpectrumAxisConfigViewModel spectrumConfigVm)
        {
            _spectrumConfigVm = spectrumConfigVm;
            SetupChildViews();
            // Invalidate runs only after all five child views are attached.
            _spectrumConfigVm.Invalidate();
            ShowAll();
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
            // Equal column widths let the three-column spans fill the row. The two-column spans
            // take two thirds of it.
            ColumnHomogeneous = true;

            // SpectrumYAxisDisplay View
            var gtkSpectrumYAxisDisplay = _viewLocator.CreateView(_spectrumConfigVm.SpectrumYAxisDisplayModeOptionVm.GetType(), _spectrumConfigVm.SpectrumYAxisDisplayModeOptionVm) as Gtk.Widget;
            _disposables.Add(gtkSpectrumYAxisDisplay);

            // SpectrumYAxisScale View
            var gtkSpectrumYAxisScale = _viewLocator.CreateView(_spectrumConfigVm.SpectrumYAxisScaleOptionVm.GetType(), _spectrumConfigVm.SpectrumYAxisScaleOptionVm) as Gtk.Widget;
            // If the located view is not a Gtk.Widget, the as cast yields null and this assignment
            // throws NullReferenceException.
            gtkSpectrumYAxisScale.MarginTop = 15;
            _disposables.Add(gtkSpectrumYAxisScale);

            // SpectrumLogarithmicUnit View
            var gtkSpectrumLogarithmicUnit = _viewLocator.CreateView(_spectrumConfigVm.SpectrumLogarithmicUnitOptionVm.GetType(), _spectrumConfigVm.SpectrumLogarithmicUnitOptionVm) as Gtk.Widget;
            gtkSpectrumLogarithmicUnit.MarginTop = 15;
            _disposables.Add(gtkSpectrumLogarithmicUnit);

            // SpectrumXAxisScale View
            var gtkSpectrumXAxisScale = _viewLocator.CreateView(_spectrumConfigVm.SpectrumXAxisScaleOptionVm.GetType(), _spectrumConfigVm.SpectrumXAxisScaleOptionVm) as Gtk.Widget;
            gtkSpectrumXAxisScale.MarginTop = 15;
            _disposables.Add(gtkSpectrumXAxisScale);


            // SpectrumNumberOfDecades View
            var gtkSpectrumNumberOfDecades = _viewLocator.CreateView(_spectrumConfigVm.SpectrumNumberOfDecadesOptionVm.GetType(), _spectrumConfigVm.SpectrumNumberOfDecadesOptionVm) as Gtk.Widget;
            // As in every row after the first, a 15-pixel top margin separates it from the row
            // above.
            gtkSpectrumNumberOfDecades.MarginTop = 15;


            // Rows 0 and 2 span three columns, and rows 1, 3 and 4 span two.
            Attach(gtkSpectrumYAxisDisplay, 0, 0, 3, 1);
            Attach(gtkSpectrumYAxisScale, 0, 1, 2, 1);
            Attach(gtkSpectrumLogarithmicUnit, 0, 2, 3, 1);
            Attach(gtkSpectrumXAxisScale, 0, 3, 2, 1);
            Attach(gtkSpectrumNumberOfDecades, 0, 4, 2, 1);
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
