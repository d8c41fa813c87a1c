/*
 * Builds a one-cell toolbar grid with a single fixed-size button that sends its clicks to the view
 * model's Apply command. The constructor creates the button, themes it from the embedded CSS
 * template, attaches the command observer and only then calls Invalidate on the view model.
 * Styling has to come after creation because it targets the _button field. Everything the view
 * owns goes into one CompositeDisposable, which Dispose releases.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Awg.Toolbar;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;
using Localizer = Velbebex.MVVM.Resources.Localizer;
using VelbebexIoC = Velbebex.MVVM.IoC.VelbebexIoC;

namespace GarraRio.GTK.Awg.ToolBar
{
    public class AwgApplyView : Grid
    {
        private readonly AwgApplyViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new();
        private FixedButton _button;

        /// <summary>
        /// Resolved once per type from the default container and shared by every instance. It turns
        /// _imageName into the string given to the button.
        /// </summary>
        private static readonly Localizer Resources = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        private readonly string _imageName = "SigGen.Apply";

        /// <summary>
        /// Stylesheet template with {{...}} placeholders. Only {{$disabled}} is defined in this
        /// class, by the engine built in SetupStyling.
        /// </summary>
        private readonly string _toggleButtonCss = @"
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

        public AwgApplyView(AwgApplyViewModel vm)
        {
            _viewModel = vm;

            CreateControls();
            SetupStyling();
            BuildUserInterface();
            
            _viewModel.Invalidate();
        }

        void CreateControls()
        {
            _button = new FixedButton(Resources.GetString(_imageName), true, true)
            {
                WidthRequest = 60,
                HeightRequest = 22
            };
            _disposable.Add(_button);

            // Column 0, row 0, one cell wide and high; the grid holds nothing else.
            Attach(_button, 0, 0, 1, 1);
        }

        void SetupStyling()
        {
            var substitutionEngines = new VariableSubstitutionEngine();
            // Defines two spellings for the disabled state: insensitive, tied to GTK 3.18, and
            // disabled, which has no version. The final rule of the template can then name the
            // state the way the running GTK expects.
            substitutionEngines.Define("disabled", new()
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled")
            });

            var scopeTheme = new ThemeCssProvider(_toggleButtonCss, substitutionEngines);
            // The provider is disposed together with the view, so its styling lives exactly as
            // long as the button.
            _disposable.Add(scopeTheme);

            scopeTheme.ThemeWidget(_button, "icon_button", false);
        }

        void BuildUserInterface()
        {
            // Keeping the subscription in _disposable means the button stops triggering Apply once
            // the view is disposed.
            _disposable.Add(_button.AttachObserver(_viewModel.Apply));
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on explicit disposal. The finalizer path goes
            // straight to the base class.
            if (disposing)
            {
                _disposable.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
