/*
 * Builds the measurement system section: a localized, themed heading above a button panel offering
 * default, metric and imperial modes. Each button is wired to a view model command and to a
 * boolean property selector (DefaultModeSelected, MetricModeSelected, ImperialModeSelected). The
 * heading, its localization, the theme provider, the panel and all three buttons go into one
 * composite disposable released in Dispose.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews
{
    internal sealed class MeasurementSystemView : VBox
    {
        #region Fields(s)

        private static string ThemeCss
        {
            get
            {
                return @"
.title_label_colour {
  color: {{MainWindowForegroundColor}};
}";
            }
        }

        private readonly SettingsMeasurementSystemViewModel _viewModel;

        private readonly CompositeDisposable _cd = new CompositeDisposable();

        #endregion

        public MeasurementSystemView(SettingsMeasurementSystemViewModel vm)
        {
            _viewModel = vm;

            Initialize();
        }

        #region Initialization

        private void Initialize()
        {
            CreateMeasurementSystemLabel();

            CreateSelectionButtons();
        }

        #endregion

        private void CreateMeasurementSystemLabel()
        {
            var measurementLabel = new Label
            {
                Halign = Align.Start
            };
            _cd.Add(measurementLabel);

            _cd.Add(measurementLabel.Localize("Toolbars.Settings.Preferences.MeasurementSystemLabel"));

            // Maps the disabled variable to insensitive up to GTK 3.18 and to disabled otherwise;
            // ThemeCss here has no {{$disabled}} token.
            var substitutionEngine = new VariableSubstitutionEngine();
            substitutionEngine.Define(
                "disabled",
                new List<VariableMapping> {
                    new VariableMapping(
                        new GtkVersion(3, 18),
                        "insensitive"),
                    new VariableMapping(null, "disabled") });

            var labelThemeProvider = new ThemeCssProvider(ThemeCss, substitutionEngine);
            _cd.Add(labelThemeProvider);

            // Adds the shared medium font size class and the title colour class from ThemeCss to
            // the heading.
            labelThemeProvider.ThemeWidget(measurementLabel, new[] { "velbebex_medium_font_size", "title_label_colour" }, false);

            PackStart(measurementLabel, true, true, 0);
        }
        #region Buttons

        private void CreateSelectionButtons()
        {
            // The panel is typed on the view model so each button can take a lambda selecting its
            // state property.
            var ul = new ButtonPanel<SettingsMeasurementSystemViewModel>(_viewModel)
            {
                Expand = false,
                HeightRequest = 22,
                Halign = Align.Start,
                WidthRequest = 190,
                MarginTop = 5,
                MarginBottom = 15
            };
            _cd.Add(ul);

            // The integer argument is 0, 1 and 2 in button order; only the first call passes a
            // fifth argument of true, and only the last passes a sixth argument of true.
            var defaultButton = ul.CreateButton(_viewModel.SelectDefaultCommand, mm => mm.DefaultModeSelected, "Toolbars.Settings.Preferences.MeasurementSystemDefault", 0, true);
            var metricButton
                = ul.CreateButton(_viewModel.SelectMetricCommand, mm => mm.MetricModeSelected,
                "Toolbars.Settings.Preferences.MeasurementSystemMetric", 1);
            var imperialButton
                = ul.CreateButton(_viewModel.SelectImperialCommand, mm => mm.ImperialModeSelected,
                "Toolbars.Settings.Preferences.MeasurementSystemImperial", 2, false, true);
            // The buttons are registered separately from the panel so each is disposed with the
            // view.
            _cd.Add(defaultButton);
            _cd.Add(metricButton);
            _cd.Add(imperialButton);

            PackStart(ul, true, true, 0);
        }
        #endregion

        #region Cleanup

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cd.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
