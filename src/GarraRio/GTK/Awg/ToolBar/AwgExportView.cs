/*
 * Builds a toolbar grid holding an image-and-label Export button whose width follows the button's
 * label state. CreateControls builds the button, subscribes to its LabelCollapseChanged event and
 * registers a matching unsubscribe in the shared CompositeDisposable. SetupStyling then themes the
 * button, and BuildUserInterface routes clicks to the view model's Export command. Whenever the
 * label collapses or is restored, the grid's WidthRequest switches between two fixed widths.
 * Disposal runs the unsubscribe along with the button, the theme provider and the command
 * subscription.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Awg.Toolbar;
using GarraRioViews;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;

namespace GarraRio.GTK.Awg.ToolBar
{
    public class AwgExportView : Grid
    {
        private readonly AwgExportViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new();
        private ThemedImageLabelButton _button;

        private readonly string _imageName = "SigGen.Export";
        private readonly string _thumbnail = "IconsImages.General_Export_104x64";

        /// <summary>
        /// Thumbnail size given to the button constructor, 24 by 16.
        /// </summary>
        private readonly int _panThumbWidth = 24;
        private readonly int _panThumbHeight = 16;
        /// <summary>
        /// Width requests used for the restored and collapsed label states.
        /// </summary>
        private readonly int _expandedWidth = 80;
        private readonly int _collapsedWidth = 40;

        /// <summary>
        /// Theming template. Its {{$disabled}} placeholder is supplied by the engine built in
        /// SetupStyling.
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

        public AwgExportView(AwgExportViewModel vm)
        {
            _viewModel = vm;

            CreateControls();
            SetupStyling();
            BuildUserInterface();
            
            _viewModel.Invalidate();
        }

        void CreateControls()
        {
            // Hexpand lets the button fill the grid cell. The grid's own WidthRequest, not the
            // button's, carries the collapse widths.
            _button = new ThemedImageLabelButton(_imageName, _thumbnail, PositionType.Top, false, _panThumbWidth,
                _panThumbHeight, Align.Center, Align.Center, 5, 5, "mediumFont")
            {
                Rounded = true,
                HeightRequest = 22,
                Hexpand = true
            };
            _disposable.Add(_button);

            _button.LabelCollapseChanged += OnLabelCollapseChanged;
            // Pairs the subscription above with its removal, so disposing the view detaches the
            // handler and the button no longer calls back into a disposed grid.
            _disposable.Add(Disposable.Create(ResetElements));

            Attach(_button, 0, 0, 1, 1);
        }

        void OnLabelCollapseChanged(bool isCollapsed)
        {
            // For example, a collapse event with true gives the grid a 40-pixel width request, and
            // false restores it to 80.
            WidthRequest = isCollapsed ? _collapsedWidth : _expandedWidth;
        }

        void SetupStyling()
        {
            var substitutionEngines = new VariableSubstitutionEngine();
            // The disabled state is written as insensitive for the GTK 3.18 entry and as disabled
            // for the entry with no version.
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
            // Button clicks run the view model's Export command until the view is disposed.
            _disposable.Add(_button.AttachObserver(_viewModel.Export));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Run from the disposable registered in CreateControls. It undoes the LabelCollapseChanged
        /// subscription.
        /// </summary>
        private void ResetElements()
        {
            _button.LabelCollapseChanged -= OnLabelCollapseChanged;
        }
    }
}
