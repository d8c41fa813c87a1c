/*
 * Lays out the start-up settings section as a two-row grid. The first row holds a fixed-size
 * localized title and a context help button, and below them a multi-state list for choosing the
 * current start-up setting spans both columns. Initialize builds and themes the widgets before
 * Bind localizes the title, and Bind needs the title box to exist. All widgets, the theme provider
 * and the localization handle share one composite disposable released in Dispose.
 */
using System.Reactive.Disposables;
using Velbebex.Common;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Gtk;
using Label = Gtk.Label;
using Pango;

namespace GarraRio.GTK.Settings
{
    public class SettingsStartUpSettingsView : Grid
    {
        #region Fields(s)

        /// <summary>
        /// Upper bound in pixels for the title box width.
        /// </summary>
        private const int _labelWidth = 160;

        /// <summary>
        /// Left margin in pixels between the title and the help button.
        /// </summary>
        private const int _infoMargin = 8;

        private readonly SettingsStartUpSettingsViewModel _viewModel;

        private FixedSizedTextBox _titleLabel;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        #endregion

        #region Construction

        public SettingsStartUpSettingsView(SettingsStartUpSettingsViewModel vm)
        {
            _viewModel = vm;
            
            Initialize();
            Bind();
        }

        #endregion

        #region Initializtion

        private void Initialize()
        {
            MarginBottom = 15;

            Vexpand = false;
            Hexpand = true;
            ColumnHomogeneous = false;

            CreateTitleLabel();

            var helpButton = CreateHelpButton();

            // The row reads the selected value through CurrentSetting and the options through
            // SettingChoices; the third argument is a key format with a {0} slot.
            var stateRow = new MultiStateListRow<SettingsStartUpSettingsViewModel>(_viewModel,
                mm => mm.CurrentSetting, mm => mm.SettingChoices, "LoadAndSave.StartUp.{0}")
            {
                Halign = Align.Start,
                Hexpand = false,
                WidthRequest = 190,
                MarginTop = 5,
                RowHeight = 22
            };
            _compositeDisposable.Add(stateRow);

            // Column 0 row 0 holds the title, column 1 row 0 the help button, and the state row
            // spans both columns (width 2) on row 1.
            Attach(_titleLabel, 0, 0, 1, 1);
            Attach(helpButton, 1, 0, 1, 1);
            Attach(stateRow, 0, 1, 2, 1);

            BindTheme();
        }

        private void CreateTitleLabel()
        {
            // Min and max font size are both FixedTextMaxFontSize, so the range collapses to a
            // single size; cropping is on and ellipsizing off.
            _titleLabel = new FixedSizedTextBox
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Fill,
                Vexpand = false,
                MaxWidth = _labelWidth,
                MinFontSize = FontSizeVariables.FixedTextMaxFontSize,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                Ellipsize = EllipsizeMode.None,
                CropText = true
            };

            _compositeDisposable.Add(_titleLabel);
        }

        private ContextHelpButton CreateHelpButton()
        {
            var helpButton = new ContextHelpButton("ContextHelp.StartUpSettings", "IconsImages.General_InfoButton_alpha_40x40", "")
            {
                Halign = Align.Start,
                Hexpand = true,
                MarginLeft = _infoMargin
            };
            _compositeDisposable.Add(helpButton);

            return helpButton;
        }

        private void BindTheme()
        {
            var themeProvider = new ThemedCssProvider();
            _compositeDisposable.Add(themeProvider);
            themeProvider.ThemeWidget(_titleLabel);
        }
        private void Bind()
        {
            // Localizes the box's ContentText property, selected by expression, since the title is
            // a FixedSizedTextBox rather than a Label.
            _compositeDisposable.Add(_titleLabel.Localize(
                () => _titleLabel.ContentText,
                "Toolbars.Settings.Preferences.StartUpSettingsLabel"));
        }
        #endregion

        #region Cleanup

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
