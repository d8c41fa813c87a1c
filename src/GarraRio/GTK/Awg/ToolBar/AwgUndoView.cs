/*
 * Builds a one-button toolbar grid that drives the view model's Undo command. The constructor
 * creates and attaches the button, themes it, binds it, and finally calls Invalidate so the
 * initial view model state reaches a bound button. Label collapse resizes the grid itself rather
 * than the button. Because the button has Hexpand true, it fills whatever width the grid is given.
 * Every created resource, including the handler detachment, is collected in one
 * CompositeDisposable that Dispose(bool) releases.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Awg.Toolbar;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.Awg.ToolBar;

public class AwgUndoView : Grid
{
    /// <summary>
    /// Collects the button, CSS provider, command binding and unsubscription so they can be
    /// released in one step.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();
    private readonly string _undoTooltip = "SigGen.AwgUndo";
    private readonly string _undoButton = "IconsImages.Awg_Undo_104x64";
    private readonly int _buttonImageHeight = 24;
    private readonly int _imageWidth = 16;
    /// <summary>
    /// Grid width used when the label is collapsed. It is 80 when the label is expanded.
    /// </summary>
    private readonly int _collapsedWidth = 40;
    private readonly int _maxWidth = 80;

    private readonly AwgUndoViewModel _vm;

    private ThemedImageLabelButton _undo;

    /// <summary>
    /// CSS template for icon_button. The double-brace tokens are resolved through ThemeCssProvider
    /// and the substitution from InitializeStyling.
    /// </summary>
    private readonly string _css = @"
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

    public AwgUndoView(AwgUndoViewModel vm)
    {
        _vm = vm;
        InitializeButtons();
        InitializeStyling();
        WireUpViewModel();
        
        // Called after WireUpViewModel so whatever Invalidate publishes reaches a button that is
        // already bound.
        _vm.Invalidate();
    }

    private void InitializeButtons()
    {
        // Hexpand true lets the button fill the width Undo_LabelCollapseChanged sets on the grid.
        _undo = new ThemedImageLabelButton(_undoTooltip, _undoButton, PositionType.Right, false,  _buttonImageHeight, _imageWidth)
        {
            Rounded = true,
            HeightRequest = 22,
            Hexpand = true
        };
        _disposables.Add(_undo);
        Attach(_undo, 0, 0, 1, 1);
        _undo.LabelCollapseChanged += Undo_LabelCollapseChanged;
        // Ties the event unsubscription to the same Dispose call as everything else.
        _disposables.Add(Disposable.Create(PerformCleanUp));
    }

    private void Undo_LabelCollapseChanged(bool collapsed)
    {
        // Sets the width request of this grid, not of the button: collapsed true gives 40, false
        // gives 80.
        WidthRequest = collapsed ? _collapsedWidth : _maxWidth;
    }

    private void InitializeStyling()
    {
        VariableSubstitutionEngine substitution = new VariableSubstitutionEngine();
        // Supplies {{$disabled}} with "insensitive" tagged GtkVersion 3.18 and "disabled" with no
        // version. GTK 3 renamed the insensitive pseudo-class to :disabled in 3.20.
        substitution.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3, 18), "insensitive"),
            new VariableMapping(null, "disabled")
        });
        ThemeCssProvider styling = new(_css, substitution);
        _disposables.Add(styling);
        styling.ThemeWidget(_undo,"icon_button", suppressDefaultClasses: false);
    }

    private void WireUpViewModel()
    {
        // The binding returned here is stored in _disposables and released with the view.
        _disposables.Add(_undo!.AttachObserver(_vm.Undo));
    }
    
    protected override void Dispose(bool disposing)
    {
        // Managed resources are released only when disposing is true. The base call follows either
        // way.
        if (disposing)
        {
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    private void PerformCleanUp()
    {
        // Removes the collapse handler added in InitializeButtons. It runs as one of the
        // _disposables entries.
        _undo.LabelCollapseChanged -= Undo_LabelCollapseChanged;
    }
}
