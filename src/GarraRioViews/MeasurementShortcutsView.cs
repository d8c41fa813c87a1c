/*
 * Shows two equal-width buttons side by side: one is bound to the add-failure-limit action and the
 * other to the show-failed-waveforms action. Both are styled from one CSS template. The
 * constructor creates the buttons before theming and binding them, because both later steps use
 * the button fields. The waveform button's Sensitive value starts from ShowFailedWaveformsEnabled
 * and is then kept in step with it by a property binding.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Gtk;

namespace GarraRioViews
{
    internal sealed class MeasurementShortcutsView : Grid
    {
        private readonly MeasurementShortcutsSectionViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private ThemedImageLabelButton _addFailureLimitBtn;
        private FixedButton _showFailedWaveformBtn;

        private const string BtnIconImage = "IconsImages.Actions_Group_80x80";
        private const string AddFailureLimitActionTextKey = "Measurements.AddLimitFailureAction";
        private const string ShowFailedWaveformsTextKey = "Measurements.ShowFailedWaveforms";

        /// <summary>
        /// The .icon_button rules also match every descendant through the `*` selector, so a
        /// button's inner image and label share its colors. The {{$disabled}} state name comes from
        /// the "disabled" variable defined in InitializeThemeing.
        /// </summary>
        private const string CustomOverrideStyle = @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};

.icon_button,
.icon_button * {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  font-size: {{$mediumFont}};
  color: @fb_fg_normal;
  background-color: @fb_bg_normal;
  border-color: @fb_border_normal;
}

.icon_button:hover,
.icon_button:hover * {
  color: @fb_fg_hover;
  background-color: @fb_bg_hover;
}

.icon_button:active,
.icon_button:active * {
  color: @fb_fg_pressed;
  background-color: @fb_bg_pressed;
}

.icon_button:{{$disabled}},
.icon_button:{{$disabled}} * {
  border-color: {{ButtonDisabledBorderColor}};
}";

        public MeasurementShortcutsView(MeasurementShortcutsSectionViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            InitializeThemeing();
            InitializeEventHandlers();
        }

        /// <summary>
        /// Homogeneous columns with 6 pixels of spacing give both buttons, at columns 0 and 1, the
        /// same width.
        /// </summary>
        private void InitializeComponent()
        {
            Hexpand = true;
            Vexpand = false;
            Halign = Align.Fill;
            Valign = Align.Start;

            ColumnHomogeneous = true;
            ColumnSpacing = 6;

            _addFailureLimitBtn = new ThemedImageLabelButton(
                AddFailureLimitActionTextKey,
                BtnIconImage,
                PositionType.Right,
                false,
                24,
                16,
                Align.Center, Align.Center)
            {
                Rounded = true,
                HeightRequest = 22,
                Hexpand = true,
            };
            _disposables.Add(_addFailureLimitBtn);
            Attach(_addFailureLimitBtn, 0, 0, 1, 1);

            _showFailedWaveformBtn = new FixedButton(keepWidth: false, keepHeight: true)
            {
                HeightRequest = 22,
                Hexpand = true,
                Sensitive = _viewModel.ShowFailedWaveformsEnabled,
            };
            _disposables.Add(_showFailedWaveformBtn);
            Attach(_showFailedWaveformBtn, 1, 0, 1, 1);
        }

        private void InitializeThemeing()
        {
            VariableSubstitutionEngine variableSubstitutionEngine = new VariableSubstitutionEngine();
            // GTK before 3.20 calls the state :insensitive and later versions call it :disabled.
            // The entry tagged 3.18 carries the old name and the untagged entry carries the new
            // one.
            variableSubstitutionEngine.Define("disabled", new List<VariableMapping>()
            {
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
                new VariableMapping(null, "disabled")
            });

            ThemeCssProvider cssProvider = new ThemeCssProvider(CustomOverrideStyle, variableSubstitutionEngine);
            _disposables.Add(cssProvider);

            // Both buttons receive the icon_button class that the template's selectors target.
            cssProvider.ThemeWidget(_addFailureLimitBtn, "icon_button");
            cssProvider.ThemeWidget(_showFailedWaveformBtn, "icon_button");
        }

        private void InitializeEventHandlers()
        {
            // Each button is linked to its view model action, and the returned disposables end
            // those links on Dispose.
            _disposables.Add(_addFailureLimitBtn.AttachObserver(_viewModel.AddFailureLimitAction));
            _disposables.Add(_showFailedWaveformBtn.AttachObserver(_viewModel.ShowFailedWaveforms));

            // The initializer in InitializeComponent sets the starting Sensitive value, and this
            // binding keeps it following ShowFailedWaveformsEnabled afterwards.
            _disposables.Add(_showFailedWaveformBtn.AttachPropertyUp(_viewModel,
                          () => _showFailedWaveformBtn.Sensitive,
                          () => _viewModel.ShowFailedWaveformsEnabled));
            // The waveform button's text is localized here, whereas the limit button receives its
            // text key through its constructor.
            _disposables.Add(_showFailedWaveformBtn.Localize(ShowFailedWaveformsTextKey));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _disposables.Dispose();

            base.Dispose(disposing);
        }
    }
}
