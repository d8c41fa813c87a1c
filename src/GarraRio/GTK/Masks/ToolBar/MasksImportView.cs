/*
 * Puts the toolbar import button on screen: a themed button with a localized label and an icon on
 * its right, bound to the view model's Import member. Its width switches between 40 and 80 pixels
 * whenever the button reports that its label collapsed or expanded, and a disposable registered
 * beside the handler removes it again. The button's CSS is filled from theme variables, and the
 * name of the disabled pseudo-class is chosen by GTK version. SetupThemes and BindViewModel both
 * use the Button created by SetupUI, so the constructor order matters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Masks.Toolbar;
using Velbebex.MVVM.GTK;
using GarraRioViews;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static System.Linq.Enumerable;

namespace GarraRio.GTK.Masks.ToolBar
{
    public class MasksImportView : Grid
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly MasksImportViewModel viewModel;
        private readonly string LabelName = "Masks.Toolbar.Import";
        private readonly string IconName = "IconsImages.General_Import_104x64";
        private readonly int imageSize = 24;
        private readonly int imageSpacing = 16;
        private readonly int collapsedWidth = 40;
        private readonly int expandedWidth = 80;
        private ThemedImageLabelButton Button;

        public MasksImportView(MasksImportViewModel vm)
        {
            this.viewModel = vm;

            this.SetupUI();
            this.SetupThemes();
            this.BindViewModel();
            this.viewModel.Invalidate();
        }

        private void SetupUI()
        {
            // The initial WidthRequest of 100 holds only until LabelCollapseChanged first fires;
            // after that OnLabelCollapseChanged sets 40 or 80.
            this.Button = new ThemedImageLabelButton(this.LabelName, this.IconName, PositionType.Right, false, this.imageSize, this.imageSpacing, Align.Center, Align.Center, 5, 5, "mediumFont")
            {
                Rounded = true,
                HeightRequest = 22,
                WidthRequest = 100,
                Hexpand = false
            };
            this.disposables.Add(this.Button);
            this.Button.LabelCollapseChanged += this.OnLabelCollapseChanged;
            // Registering TearDownUI as a disposable unsubscribes the handler when the composite
            // is disposed, so the button no longer calls back into this view.
            this.disposables.Add(Disposable.Create(this.TearDownUI));

            this.Attach(this.Button, 0, 0, 1, 1);
        }

        private void TearDownUI()
        {
            this.Button.LabelCollapseChanged -= this.OnLabelCollapseChanged;
        }

        private void OnLabelCollapseChanged(bool toCollapsed)
        {
            // For example, a collapse event (true) sets the width to collapsedWidth, 40; an expand
            // event (false) sets expandedWidth, 80.
            this.Button.WidthRequest = toCollapsed ? this.collapsedWidth : this.expandedWidth;
        }

        private void SetupThemes()
        {
            // Double-brace placeholders are filled in when the theme is applied: plain names for
            // theme colors and $-prefixed names for substitution variables, of which only
            // $disabled is defined in this method.
            const string style = @"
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
            VariableSubstitutionEngine vse = new VariableSubstitutionEngine();
            // With this mapping one stylesheet can select disabled buttons on both versions: GTK
            // 3.18 calls the state insensitive and later versions call it disabled. The entry with
            // a null version covers the versions after 3.18.
            vse.Define("disabled", new List<VariableMapping>
            {
                // Gtk 3.18
                new VariableMapping(
                    new GtkVersion(3, 18),
                    "insensitive"),
                // Gtk > 3.18
                new VariableMapping(
                    null,
                    "disabled")
            });

            ThemeCssProvider provider = new ThemeCssProvider(style, vse);
            this.disposables.Add(provider);
            provider.ThemeWidget(this.Button, "icon_button", false);
        }

        private void BindViewModel()
        {
            this.disposables.Add(this.Button.AttachObserver(this.viewModel.Import));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
