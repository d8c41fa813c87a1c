/*
 * Builds the keyboard shortcuts section: a localized, themed heading and a fixed-size button that
 * runs the view model's OpenManageLightbox command when clicked. Initialize creates the widgets
 * and Bind then attaches the click handler, so Bind must follow Initialize. The composite
 * disposable holds the widgets, localization handles and theme provider. It also holds a
 * disposable that runs UnBind, so disposing the view detaches the click handler.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings.Shortcuts;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews
{
    internal sealed class KeyboardShortcutsView : VBox
    {
        #region Fields(s)

        /// <summary>
        /// Passed as the padding argument of PackStart for the manage button.
        /// </summary>
        private const uint _managePanelLeftMargin = 5;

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

        private readonly SettingsKeyboardShortcutsViewModel _viewModel;

        private readonly CompositeDisposable _cd = new CompositeDisposable();

        private FixedButton _openManageLightBoxButton;

        #endregion

        #region Construction

        public KeyboardShortcutsView(SettingsKeyboardShortcutsViewModel viewModel)
        {
            _viewModel = viewModel;

            Initialize();
            Bind();
        }

        #endregion

        #region Initialization

        private void Initialize()
        {
            Valign     = Align.Start;
            Halign     = Align.Start;
            Vexpand    = false;

            CreateShortcutsLabel();

            CreateManageButton();
        }
        private void Bind()
        {
            // The matching detach is registered in _cd right after, so Dispose undoes this
            // subscription.
            _openManageLightBoxButton.Clicked += OpenManageLightBoxButton_Clicked;

            _cd.Add(Disposable.Create(UnBind));
        }
        #endregion

        #region Label(s)

        private void CreateShortcutsLabel()
        {
            var shortcutsLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Start
            };
            _cd.Add(shortcutsLabel);

            _cd.Add(shortcutsLabel.Localize("Toolbars.Settings.Preferences.Shortcuts"));

            var substitutionEngine = new VariableSubstitutionEngine();
            // Maps the "disabled" CSS variable to "insensitive" up to GTK 3.18 and to "disabled"
            // after that; this CSS does not use the variable.
            substitutionEngine.Define(
                "disabled",
                new List<VariableMapping> {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled") });

            var labelThemeProvider = new ThemeCssProvider(ThemeCss, substitutionEngine);
            _cd.Add(labelThemeProvider);

            // Applies the shared medium font size class together with the title colour class
            // defined in ThemeCss.
            labelThemeProvider.ThemeWidget(shortcutsLabel, new[] { "velbebex_medium_font_size", "title_label_colour" }, false);

            PackStart(shortcutsLabel, false, false, 0);
        }
        #endregion

        #region Buttons

        private void CreateManageButton()
        {
            var manageLabel = new Label
            {
                Valign = Align.Start
            };
            // The label is given a 64 by 22 size request inside a button requested at 126 by 22.
            manageLabel.SetSizeRequest(64, 22);
            _cd.Add(manageLabel);

            _cd.Add(manageLabel.Localize("Toolbars.Settings.Preferences.ManageShortcuts"));

            // keepWidth and keepHeight are passed as true, and the 126 by 22 request matches the
            // plus/minus group size used for line thickness.
            _openManageLightBoxButton = new FixedButton(manageLabel, keepWidth: true, keepHeight: true)
            {
                WidthRequest = 126,
                HeightRequest = 22,
                Halign = Align.Start,
                Valign = Align.Start
            };
            _cd.Add(_openManageLightBoxButton);

            PackStart(_openManageLightBoxButton, false, false, _managePanelLeftMargin);
        }

        /// <summary>
        /// Passes null as the command parameter; the view model's command decides what opening the
        /// lightbox does.
        /// </summary>
        private void OpenManageLightBoxButton_Clicked(object sender, EventArgs e) { _viewModel.OpenManageLightbox.Execute(null); }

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
        /// <summary>
        /// Only detaches the click handler; it runs from the disposable added in Bind.
        /// </summary>
        private void UnBind()
        {
            _openManageLightBoxButton.Clicked -= OpenManageLightBoxButton_Clicked;
        }
        #endregion
    }
}
