/*
 * Shows a localized theme heading above a multi-state list that selects the current theme from the
 * view model's Themes. The heading is styled by a CSS provider whose {{$disabled}} token is
 * resolved through a substitution engine keyed on the GTK version. Every widget, the localization
 * handle and the provider go into one composite disposable released in Dispose.
 */
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings;
using GarraRio.GTK.Controls.MultiState;
using Gtk;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Velbebex.Common;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Label = Gtk.Label;
using Pango;

namespace GarraRio.GTK.Settings
{
    public class SettingsThemeView : VBox
    {
        #region Fields(s)

        private readonly SettingsThemeViewModel _viewModel;

        private MultiStateListRow<SettingsThemeViewModel> _stateRow;

        /// <summary>
        /// Class names here are applied through ThemeWidget in Initialize; the {{$disabled}} token
        /// depends on the substitution engine defined there.
        /// </summary>
        private static string ThemeCss
        {
            get
            {
                return @"
.title_label_colour {
  color: {{MainWindowForegroundColor}};
}

.content_label_colour {
  color: {{UpDownGroupContainerEnabledForegroundColor}};
}

.content_label_colour:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledForegroundColor}};
}
";
            }
        }

        private readonly CompositeDisposable _cd = new CompositeDisposable();

        #endregion

        #region Construction

        public SettingsThemeView(SettingsThemeViewModel vm)
        {
            _viewModel = vm;

            Initialize();
        }

        #endregion

        #region Initialization

        private void Initialize()
        {
            var label = new Label
            {
                Halign = Align.Start
            };
            _cd.Add(label);

            _cd.Add(label.Localize("Toolbars.Settings.Preferences.ThemeLabel"));

            var substitutionEngine = new VariableSubstitutionEngine();
            // Up to GTK 3.18 the state selector is "insensitive"; later versions use "disabled".
            substitutionEngine.Define(
                "disabled",
                new List<VariableMapping> {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled") });

            var labelThemeProvider = new ThemeCssProvider(ThemeCss, substitutionEngine);
            _cd.Add(labelThemeProvider);

            // Two style classes are applied together: the shared medium font size class and the
            // title colour class from ThemeCss.
            labelThemeProvider.ThemeWidget(label, new[] { "velbebex_medium_font_size", "title_label_colour" }, false);

            // CurrentTheme supplies the selection and Themes the options; the third argument is a
            // key format with a {0} slot.
            _stateRow = new MultiStateListRow<SettingsThemeViewModel>(_viewModel,
               mm => mm.CurrentTheme, mm => mm.Themes, "Toolbars.Settings.Preferences.{0}")
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Start,
                RowHeight = 22,
                WidthRequest = 190,
                MarginTop = 5,
                MarginBottom = 15
            };
            _cd.Add(_stateRow);

            // Both children are packed with expand and fill on, so extra vertical space is split
            // between them.
            PackStart(label, true, true, 0);
            PackStart(_stateRow, true, true, 0);

        }

        #endregion

        #region Cleanup

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                _cd.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
