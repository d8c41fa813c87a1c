/*
 * Builds the shared layout of a measurement edit panel: a localized, themed heading in row 0 and a
 * padded Container grid in row 1 that subclasses fill. When the "MeasurementLimitsEnabled" flag is
 * on (it defaults to true), rows 2 and 3 add a failure-limits view and a shortcuts view, and
 * Container gets a larger bottom margin. Disposables created here go into one CompositeDisposable,
 * which is released on Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Measurements;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using GarraRio.GTK.FailureLimits;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Services.FeatureFlagging;
using GarraRioViews;

namespace GarraRio.GTK.Measurements.MeasurementEditSettings
{
    public class MeasurementEditViewBase : Grid
    {
        private readonly MeasurementEditViewModelBase _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// This is assigned during base construction, so subclass constructors, which run
        /// afterwards, can attach their widgets into it.
        /// </summary>
        protected Grid Container;

        internal MeasurementEditViewBase(MeasurementEditViewModelBase viewModel)
        {
            _viewModel = viewModel;

            InitializeComponent();
        }

        private void InitializeComponent() 
        {
            RowHomogeneous = false;
            
            var header = new Label()
            {
                MarginTop = 10,
                Halign = Align.Fill,
                Xalign = 0.5f
            };
            _disposables.Add(header.Localize("Measurements." +_viewModel.Heading));

            Container = new Grid()
            {
                MarginLeft = 10,
                MarginRight = 10,
                Hexpand = true
            };
            
            Attach(header, 0, 0, 1, 1);
            Attach(Container, 0, 1, 1, 1);

            ThemedCssProvider cssProvider = new ThemedCssProvider();
            _disposables.Add(cssProvider);
            cssProvider.ThemeWidget(header);
            
            if (FeatureFlag.IsEnabled("MeasurementLimitsEnabled", true))
            {
                Container.MarginBottom = 15;
                            
                var failureLimitsView = CreateFailureLimitView();
                Attach(failureLimitsView, 0, 2, 1, 1);
                            
                var measurementCommandsView = new MeasurementShortcutsView(_viewModel.MeasurementShortcutsSection)
                {
                    MarginLeft = 10,
                    MarginRight = 10,
                    MarginBottom = 10,
                    Hexpand = true
                };
                _disposables.Add(measurementCommandsView);
                Attach(measurementCommandsView, 0, 3, 1, 1);
            }
            else
            {
                Container.MarginBottom = 5;
            }
        }

        private Widget CreateFailureLimitView()
        {
            var failureLimitsView = new FailureLimitsView(_viewModel.FailureLimitsViewModel)
            {
                MarginLeft = 10,
                MarginRight = 10,
                MarginBottom = 10,
                Hexpand = true
            };
            _disposables.Add(failureLimitsView);

            return failureLimitsView;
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
