/*
 * Builds a one-cell toolbar grid with an image-and-label button bound to the view model's Clear
 * command. In this view the styling step runs inside CreateControls, right after the button is
 * attached. That keeps it after the _button field is set, which the styling call requires. The
 * constructor then attaches the command observer and calls Invalidate last. Dispose releases the
 * button, the theme provider and the subscription through one CompositeDisposable.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Awg.Toolbar;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;

namespace GarraRio.GTK.Awg.ToolBar
{
    public class AwgClearView : Grid
    {
        private readonly AwgClearViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new();
        private ThemedImageLabelButton _button;

        /// <summary>
        /// Same template as the other toolbar buttons. Only {{$disabled}} is resolved by this
        /// class, through SetupStyling.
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

        public AwgClearView(AwgClearViewModel vm)
        {
            _viewModel = vm;

            CreateControls();
            BuildUserInterface();
            
            _viewModel.Invalidate();
        }

        void CreateControls()
        {
            // Passes a label key, a thumbnail image, the label position and sizing values. Start
            // alignment with no expansion keeps the button at its natural width in the top-left of
            // the cell, and 22 pixels matches the other toolbar buttons.
            _button = new("SigGen.AwgClear", "IconsImages.Awg_ClearAll_104x64", PositionType.Top,
                false, 24, 16, Align.Center, Align.Center, 5, 5, "mediumFont")
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Start,
                Vexpand = false,
                HeightRequest = 22
            };
            _disposable.Add(_button);

            Attach(_button, 0, 0, 1, 1);

            // Must run after _button is assigned, because SetupStyling themes that field directly.
            SetupStyling();
        }

        void SetupStyling()
        {
            var substitutionEngines = new VariableSubstitutionEngine();
            // Maps the disabled state to insensitive for the GTK 3.18 entry and to disabled for
            // the entry with no version.
            substitutionEngines.Define("disabled", new()
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled")
            });

            var scopeTheme = new ThemeCssProvider(_toggleButtonCss, substitutionEngines);
            _disposable.Add(scopeTheme);

            scopeTheme.ThemeWidget(_button, "icon_button", false);
        }

        void BuildUserInterface()
        {
            // Clicks are routed to the Clear command. The returned subscription is disposed with
            // the view.
            _disposable.Add(_button.AttachObserver(_viewModel.Clear));
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are freed only when disposing is true.
            if (disposing)
            {
                _disposable.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
