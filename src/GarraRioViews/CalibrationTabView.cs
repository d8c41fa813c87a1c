/*
 * Fills the calibration tab with whatever view the view locator builds for the tab view model's
 * shadow calibration view model, inside fixed margins. If the locator returns nothing or a
 * non-widget, the tab stays empty.
 */
using System.Reactive.Disposables;

using Gtk;

using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Settings;
using Velbebex.MVVM.ViewLocation;

namespace GarraRioViews
{
    internal sealed class CalibrationTabView : VBox
    {
        #region Fields(s)

        private const int _calibrationControlMargin = 10;

        private const int _calibrationControlMarginLeft = 9;

        private readonly SettingsCalibrationTabViewModel _vm;

        /// <summary>
        /// Resolved from the default IoC container when the instance is created, before the
        /// constructor body runs.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        #endregion

        #region Construction

        public CalibrationTabView(SettingsCalibrationTabViewModel vm)
        {
            _vm = vm;

            InitializeView();
        }

        #endregion

        #region Initialization

        private void InitializeView()
        {
            MarginTop = _calibrationControlMargin;
            MarginLeft = _calibrationControlMarginLeft;
            MarginBottom = _calibrationControlMargin;

            Valign = Align.Fill;
            Halign = Align.Fill;

            // The view is looked up by the runtime type of the view model, so a subclass can map
            // to its own view; the as cast gives null for anything that is not a Widget.
            var calibrationVisualizationView = _viewLocator.CreateView(_vm.ShadowCalibrationViewModel.GetType(),
                    _vm.ShadowCalibrationViewModel) as Widget;

            if (calibrationVisualizationView is not null)
            {
                PackStart(calibrationVisualizationView, false, false, 0);
                _compositeDisposable.Add(calibrationVisualizationView);
            }
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing) { _compositeDisposable.Dispose(); }

            base.Dispose(disposing);
        }

        #endregion
    }
}
