/*
 * Builds a toggle-style Pan button for the zoom overview panel. Clicks select pan mode in the view
 * model, and the view model's PanModeSelected value drives how the button looks. The button is
 * created and attached, its LabelCollapseChanged event resizes the grid, and the themed stylesheet
 * adds a toggleButtonSelected class for the selected look. BuildUserInterface wires both
 * directions: clicks to the SelectPanMode command, and PanModeSelected changes back to the
 * selected class and IsSelected flag. Every subscription, the button and the theme provider share
 * one CompositeDisposable released in Dispose.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Awg.ZoomOverview;
using GarraRioViews;

namespace GarraRio.GTK.Awg.ZoomOverview
{
    public class AwgPanView : Grid
    {
        private readonly AwgPanViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new();
        private ThemedImageLabelButton _button;

        private readonly string _imageName = "SigGen.AwgPan";
        private readonly string _thumbnail = "IconsImages.Zoom_PanTool_alpha_104x64";

        /// <summary>
        /// Thumbnail size handed to the button, plus the grid width requests for the restored label
        /// (80) and the collapsed label (40).
        /// </summary>
        private readonly int _panThumbWidth = 24;
        private readonly int _panThumbHeight = 16;
        private readonly int _expandedWidth = 80;
        private readonly int _collapsedWidth = 40;

        /// <summary>
        /// Extends the common button template with selected-state colours. The toggleButtonSelected
        /// rules keep the hover and pressed colours even while the button is selected, because
        /// their selectors are more specific than the plain class.
        /// </summary>
        private readonly string _toggleButtonCss = @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};
@define-color fb_fg_selected {{ButtonSelectedForegroundColor}};
@define-color fb_bg_selected {{ButtonSelectedBackgroundColor}};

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
}

.toggleButtonSelected {
  background-color: @fb_bg_selected;
  color: @fb_fg_selected;
}

.toggleButtonSelected:hover {
  background-color: @fb_bg_hover;
  color: @fb_fg_hover;
}

.toggleButtonSelected:active {
  background-color: @fb_bg_pressed;
  color: @fb_fg_pressed;
}";

        public AwgPanView(AwgPanViewModel vm)
        {
            _viewModel = vm;

            CreateControls();
            SetupStyling();
            BuildUserInterface();
            
            _viewModel.Invalidate();
        }

        void CreateControls()
        {
            _button = new ThemedImageLabelButton(_imageName, _thumbnail, PositionType.Top, false, _panThumbWidth,
                _panThumbHeight, Align.Center, Align.Center, 5, 5, "mediumFont")
            {
                Rounded = true,
                HeightRequest = 22,
                Hexpand = true
            };
            _disposable.Add(_button);

            Attach(_button, 0, 0, 1, 1);

            // Subscribed after the button is attached. The disposable added next removes the
            // handler when the view is disposed.
            _button.LabelCollapseChanged += OnLabelCollapseChanged;
            _disposable.Add(Disposable.Create(ResetElements));
        }

        void OnLabelCollapseChanged(bool isCollapsed)
        {
            // Only the grid's width request changes, so the parent layout decides the final size.
            // For example, a collapsed label gives 40 pixels.
            WidthRequest = isCollapsed ? _collapsedWidth : _expandedWidth;
        }

        void SetupStyling()
        {
            var substitutionEngines = new VariableSubstitutionEngine();
            // Chooses insensitive for the GTK 3.18 entry and disabled for the entry with no
            // version, so the disabled selector names a state the GTK version in use knows.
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
            // Click side of the toggle: pressing the button asks the view model to select pan
            // mode. The button does not restyle itself here.
            _disposable.Add(_button.AttachObserver(_viewModel.SelectPanMode));
            // Display side of the toggle: each change of PanModeSelected calls OnPanModeSelected,
            // so the selected look follows the view model even when another control changes the
            // mode.
            _disposable.Add(_button
                .AttachMethodUp(_viewModel, () => _viewModel.PanModeSelected, OnPanModeSelected));
        }

        /// <summary>
        /// Keeps the IsSelected flag and the toggleButtonSelected class in step. With true, the
        /// class is added and the selected colours apply; with false, it is removed and the normal
        /// icon_button colours return.
        /// </summary>
        void SetToggleButtonStyling(ThemedImageLabelButton button, bool enabled)
        {
            button.IsSelected = enabled;

            if (enabled)
            {
                button.StyleContext.AddClass("toggleButtonSelected");
            }
            else
            {
                button.StyleContext.RemoveClass("toggleButtonSelected");
            }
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
        /// Run through the disposable added in CreateControls. It detaches the collapse handler
        /// from the button.
        /// </summary>
        private void ResetElements()
        {
            _button.LabelCollapseChanged -= OnLabelCollapseChanged;
        }

        /// <summary>
        /// Receives the PanModeSelected value pushed by the binding in BuildUserInterface.
        /// </summary>
        private void OnPanModeSelected(bool panModeSelected)
        {
            SetToggleButtonStyling(_button, panModeSelected);
        }
    }
}
