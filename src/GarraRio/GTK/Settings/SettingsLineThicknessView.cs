/*
 * Builds a vertical settings block with a left-aligned title label above a plus/minus control
 * whose centre label shows the trace line thickness from the view model. The constructor first
 * creates the widgets, then themes and binds them, then calls Invalidate on the view model. The
 * theming step relies on both labels already existing, so creation must come first. Every
 * provider, subscription and child control is gathered in one composite disposable that Dispose
 * releases.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.Common;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Gtk;
using Pango;

namespace GarraRio.GTK.Settings
{
    public class SettingsLineThicknessView : VBox
    {
        #region Const(s)

        /// <summary>
        /// Class names in this CSS must match those passed to ThemeWidget in BindTheme; the {{...}}
        /// tokens are left for the theme provider this string is handed to.
        /// </summary>
        private const string ThemeCss = @"
.title_label_colour {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}

.content_label_colour {
  color: {{UpDownGroupContainerEnabledTitleColor}};
  font-size: {{$mediumFont}};
}";

        #endregion

        #region Fields(s)

        /// <summary>
        /// Owns everything this view creates or subscribes to, so one Dispose call tears it all
        /// down.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable;

        private readonly SettingsLineThicknessViewModel _viewModel;

        private Label _titleLabel;

        private PlusMinusGroup _plusMinusGroup;

        private Label _valueLabel;

        #endregion

        #region Construction

        public SettingsLineThicknessView(SettingsLineThicknessViewModel vm)
        {
            _viewModel = vm;

            _compositeDisposable = new CompositeDisposable();

            CreateTitleLabel();

            CreateThicknessLabel();

            BindTheme();

            BindTitleLabel();

            BindValueLabel();

            // Runs only after the title and value bindings are in place.
            _viewModel.Invalidate();
        }

        #endregion

        #region Label Creation

        private void CreateTitleLabel()
        {
            _titleLabel = new Label { Halign = Align.Start };
            PackStart(_titleLabel, false, false, 0);
        }

        private void CreateThicknessLabel()
        {
            _valueLabel = new Label();
            // The value label sits inside an event box, and that event box is what the plus/minus
            // group wraps as its centre content.
            var thicknessEventBox = new EventBox { _valueLabel };
            // Selector
            _plusMinusGroup = new PlusMinusGroup(thicknessEventBox,
                _viewModel.DecreaseThickness,
                _viewModel.IncreaseThickness,
                UpDownGroupDimensions.ButtonWidth,
                UpDownGroupDimensions.PlusMinusButtonPanelImageSize,
                largeRadius: false,
                showBorder: true)
            {
                Hexpand = true,
                Halign = Align.Fill,
                HeightRequest = 22,
                MarginTop = 5,
                MarginBottom = 15,
                WidthRequest = 126
            };
            // The group is handed the view model's DecreaseThickness and IncreaseThickness
            // actions, so button presses go straight to the view model; registering it here lets
            // Dispose release it.
            _compositeDisposable.Add(_plusMinusGroup);
      
            PackStart(_plusMinusGroup, false, false, 0);
        }
        #endregion

        #region Binding(s)

        private void BindTheme()
        {
            var themeProvider = new ThemeCssProvider(ThemeCss);
            _compositeDisposable.Add(themeProvider);
            themeProvider.ThemeWidget(_titleLabel, "title_label_colour");
            themeProvider.ThemeWidget(_valueLabel, "content_label_colour");
        }
        private void BindTitleLabel()
        {
            _compositeDisposable.Add(_titleLabel.Localize("Toolbars.Settings.Preferences.LineThickness"));
        }
        private void BindValueLabel()
        {
            // Subscribes UpdateThicknessLabel to TraceLineThickness; the returned handle is kept
            // so disposing the view ends the subscription.
            _compositeDisposable.Add(_viewModel.AttachMethodUp(
                () => _viewModel.TraceLineThickness,
                UpdateThicknessLabel));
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

        private void UpdateThicknessLabel(int t)
        {
            _valueLabel.Text = t.ToString();
        }
    }
}
