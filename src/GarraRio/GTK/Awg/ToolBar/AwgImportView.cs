/*
 * Builds a one-button toolbar grid that drives the view model's Import command. The constructor
 * creates the button, themes it from the CSS template, binds it to the view model and only then
 * calls Invalidate. Every button, binding, theme provider and event unsubscription goes into one
 * CompositeDisposable, so a single Dispose(bool) call releases them all. The button's width
 * follows its label collapse state: 40 when collapsed, 80 when expanded.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Awg.Toolbar;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.Awg.ToolBar;

public class AwgImportView : Grid
{
    /// <summary>
    /// Collects everything this view creates so Dispose(bool) can release it in one call: the
    /// button, the CSS provider, the view model binding and the handler detachment.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();
    private readonly string _importTooltip = "SigGen.Import";
    private readonly string _importButton = "IconsImages.General_Import_104x64";
    private readonly int _buttonImageHeight = 24;
    private readonly int _imageWidth = 16;
    /// <summary>
    /// Width request used when the button reports a collapsed label. _maxWidth is used when the
    /// label is shown.
    /// </summary>
    private readonly int _collapsedWidth = 40;
    private readonly int _maxWidth = 80;

    private readonly AwgImportViewModel _vm;

    private ThemedImageLabelButton _import;

    /// <summary>
    /// CSS template for the icon_button class. The double-brace tokens are filled in through
    /// ThemeCssProvider and the substitution engine set up in InitializeStyling. Each rule is
    /// repeated for "*" so the button's inner children take the same colours.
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

    public AwgImportView(AwgImportViewModel vm)
    {
        _vm = vm;
        InitializeButtons();
        InitializeStyling();
        WireUpViewModel();
        
        // Runs last, after WireUpViewModel, so any state Invalidate publishes reaches a button
        // that is already bound.
        _vm.Invalidate();
    }

    private void InitializeButtons()
    {
        _import = new ThemedImageLabelButton(_importTooltip, _importButton, PositionType.Right, false,  _buttonImageHeight, _imageWidth)
        {
            Rounded = true,
            HeightRequest = 22,
            Hexpand = false
        };
        _disposables.Add(_import);
        _import.LabelCollapseChanged += Import_LabelCollapseChanged;
        // Wrapping the unsubscription in Disposable.Create ties event detachment to the same
        // Dispose call as the other resources.
        _disposables.Add(Disposable.Create(PerformCleanUp));
        Attach(_import, 0, 0, 1, 1);
    }

    private void Import_LabelCollapseChanged(bool collapsed)
    {
        // Resizes the button itself, not the grid: collapsed true gives 40, false gives 80.
        _import.WidthRequest = collapsed ? _collapsedWidth : _maxWidth;
    }

    private void InitializeStyling()
    {
        VariableSubstitutionEngine substitution = new VariableSubstitutionEngine();
        // Supplies the {{$disabled}} placeholder with a pair of entries: "insensitive" tagged with
        // GtkVersion 3.18 and "disabled" with no version. GTK 3 renamed the insensitive-state
        // pseudo-class to :disabled in 3.20.
        substitution.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3, 18), "insensitive"),
            new VariableMapping(null, "disabled")
        });
        ThemeCssProvider styling = new(_css, substitution);
        _disposables.Add(styling);
        styling.ThemeWidget(_import,"icon_button", suppressDefaultClasses: false);
    }

    private void WireUpViewModel()
    {
        // The returned binding is kept in _disposables so it is released along with the view.
        _disposables.Add(_import!.AttachObserver(_vm.Import));
    }
    
    protected override void Dispose(bool disposing)
    {
        // Managed resources are released only on explicit disposal. The base call runs in both
        // cases.
        if (disposing)
        {
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    private void PerformCleanUp()
    {
        // Detaches the handler added in InitializeButtons. It runs as one of the _disposables
        // entries.
        _import.LabelCollapseChanged -= Import_LabelCollapseChanged;

    }
}
