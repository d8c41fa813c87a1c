/*
 * Builds a toolbar row of five mode buttons: Standard, Draw, From Channel, Bit Stream and Edit.
 * Each button is bound to a select command and to a selected flag on AwgInteractionModeViewModel,
 * and that flag drives the button's highlighted look. Construction runs in a fixed order: create
 * and place the buttons in columns 0 to 4, theme them, bind them, and only then call Invalidate,
 * so the initial selection state reaches bound buttons. The Edit button's label collapse event
 * resizes all five buttons at once. Everything created is collected in one CompositeDisposable
 * that Dispose(bool) releases.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Awg.Toolbar;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.Awg.ToolBar;

public class AwgInteractionModeView : Grid
{
    /// <summary>
    /// Holds the buttons, the CSS provider, the ten view model bindings and the handler detachment,
    /// so they can all be released together.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();

    private readonly AwgInteractionModeViewModel _vm;
    
    private readonly int _buttonImageHeight = 24;
    private readonly int _imageWidth = 16;
    /// <summary>
    /// Width every button gets when the Edit label is collapsed.
    /// </summary>
    private readonly int _collapsedWidth = 40;
    /// <summary>
    /// Expanded widths are matched to buttons in Edit_LabelCollapseChanged, not by name: Standard
    /// 100, Draw 70, From Channel 120, Bit Stream 100, Edit 70.
    /// </summary>
    private readonly int _smallWidth = 100;
    private readonly int _mediumWidth = 70;
    private readonly int _largeWidth = 120;
    private readonly int _extraLargeWidth = 100;
    private readonly int _largestWidth = 70;
    
    private ThemedImageLabelButton _standard;
    private ThemedImageLabelButton _draw;
    private ThemedImageLabelButton _fromChannel;
    private ThemedImageLabelButton _bitStream;
    private ThemedImageLabelButton _edit;

    /// <summary>
    /// Adds a toggleButtonSelected class on top of the icon_button rules to mark the active mode.
    /// Its hover and active rules bring back the hover and pressed colours, so a selected button
    /// still reacts to the pointer.
    /// </summary>
    private readonly string _css = @"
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

    public AwgInteractionModeView(AwgInteractionModeViewModel vm)
    {
        _vm = vm;
        InitializeButtons();
        InitializeStyling();
        WireUpViewModel();
        
        _vm.Invalidate();
    }

    private void InitializeButtons()
    {
        // Grid columns follow this creation order, as attached below: Standard 0, Draw 1, From
        // Channel 2, Bit Stream 3, Edit 4.
        _standard = InitializeButton("SigGen.AwgInteractionMode.Standard", "IconsImages.Awg_Standard_104x64");
        _draw = InitializeButton("SigGen.AwgInteractionMode.Draw", "IconsImages.Awg_FreeDraw_104x64");
        _fromChannel = InitializeButton("SigGen.AwgInteractionMode.FromChannel", "IconsImages.Awg_FromChannel_104x64");
        _bitStream = InitializeButton("SigGen.AwgInteractionMode.BitStream", "IconsImages.Awg_BitStream_104x64");
        _edit = InitializeButton("SigGen.AwgInteractionMode.Edit", "IconsImages.Awg_Edit_104x64");
        
        // With NoShowAll set, a ShowAll on any ancestor skips these buttons. Each one then stays
        // hidden until Show is called on it directly.
        _standard.NoShowAll = true;
        _draw.NoShowAll = true;
        _fromChannel.NoShowAll = true;
        _bitStream.NoShowAll = true;
        _edit.NoShowAll = true;

        // Only the Edit button's collapse event is subscribed, and its handler sizes all five
        // buttons from that single event.
        _edit.LabelCollapseChanged += Edit_LabelCollapseChanged;
        _disposables.Add(Disposable.Create(PerformCleanUp));
        Attach(_standard, 0, 0, 1, 1);
        Attach(_draw, 1, 0, 1, 1);
        Attach(_fromChannel, 2, 0, 1, 1);
        Attach(_bitStream, 3, 0, 1, 1);
        Attach(_edit, 4, 0, 1, 1);
        // Applies the expanded widths once at start-up, before any collapse event has fired.
        Edit_LabelCollapseChanged(false);
    }

    private void Edit_LabelCollapseChanged(bool collapsed)
    {
        // Collapsed true gives every button 40. False gives each button its own width, for example
        // From Channel gets 120 and Edit gets 70.
        _standard.WidthRequest = collapsed ? _collapsedWidth : _smallWidth;
        _draw.WidthRequest = collapsed ? _collapsedWidth : _mediumWidth;
        _fromChannel.WidthRequest = collapsed ? _collapsedWidth : _largeWidth;
        _bitStream.WidthRequest = collapsed ? _collapsedWidth : _extraLargeWidth;
        _edit.WidthRequest = collapsed ? _collapsedWidth : _largestWidth;
    }

    private ThemedImageLabelButton InitializeButton(string tooltip, string icon)
    {
        // Shared construction for all five buttons. MarginLeft 5 spaces out adjacent columns, and
        // each button is registered in _disposables here so callers don't have to.
        ThemedImageLabelButton button = new(tooltip, icon, PositionType.Right, false,  _buttonImageHeight, _imageWidth)
        {
            Rounded = true,
            HeightRequest = 22,
            Hexpand = false,
            MarginLeft = 5
        };
        _disposables.Add(button);
        return button;
    }
    
    private void InitializeStyling()
    {
        VariableSubstitutionEngine substitution = new VariableSubstitutionEngine();
        substitution.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3, 18), "insensitive"),
            new VariableMapping(null, "disabled")
        });
        ThemeCssProvider styling = new(_css, substitution);
        _disposables.Add(styling);
        // All five buttons share one provider and the same icon_button class. toggleButtonSelected
        // is added and removed later by UpdateSelection.
        styling.ThemeWidget(_standard,"icon_button", suppressDefaultClasses: false);
        styling.ThemeWidget(_draw,"icon_button", suppressDefaultClasses: false);
        styling.ThemeWidget(_fromChannel,"icon_button", suppressDefaultClasses: false);
        styling.ThemeWidget(_bitStream,"icon_button", suppressDefaultClasses: false);
        styling.ThemeWidget(_edit,"icon_button", suppressDefaultClasses: false);
    }
    
    private void WireUpViewModel()
    {
        // Each button gets two bindings. AttachObserver links it to its select command, and
        // AttachMethodUp pairs the view model's selected flag with the matching *_Changed handler.
        _disposables.Add(_standard.AttachObserver(_vm.SelectStandardMode));
        _disposables.Add(_standard.AttachMethodUp(_vm, () => _vm.StandardModeSelected, StandardModeSelected_Changed));
        _disposables.Add(_draw.AttachObserver(_vm.SelectDrawMode));
        _disposables.Add(_draw.AttachMethodUp(_vm, () => _vm.DrawModeSelected, DrawModeSelected_Changed));
        _disposables.Add(_fromChannel.AttachObserver(_vm.SelectFromChannelMode));
        _disposables.Add(_fromChannel.AttachMethodUp(_vm, () => _vm.FromChannelModeSelected, FromChannelModeSelected_Changed));
        _disposables.Add(_bitStream.AttachObserver(_vm.SelectBitStreamMode));
        _disposables.Add(_bitStream.AttachMethodUp(_vm, () => _vm.BitStreamModeSelected, BitStreamModeSelected_Changed));
        _disposables.Add(_edit.AttachObserver(_vm.SelectEditMode));
        _disposables.Add(_edit.AttachMethodUp(_vm, () => _vm.EditModeSelected, EditModeSelected_Changed));
    }

    /// <summary>
    /// Keeps IsSelected and the toggleButtonSelected class in step: true sets the flag and adds the
    /// class, false clears both.
    /// </summary>
    private void UpdateSelection(ThemedImageLabelButton button, bool selected)
    {
        button.IsSelected = selected;
        if (selected)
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
            // Managed resources are released only when disposing is true. The base call always
            // follows.
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    private void PerformCleanUp()
    {
        // Detaches the single collapse handler. The other buttons have no handler to remove.
        _edit.LabelCollapseChanged -= Edit_LabelCollapseChanged;
    }

    /// <summary>
    /// Each *_Changed handler routes one view model flag to its own button through UpdateSelection.
    /// </summary>
    private void StandardModeSelected_Changed(bool standardModeSelected)
    {
        UpdateSelection(_standard, standardModeSelected);
    }

    private void DrawModeSelected_Changed(bool drawModeSelected)
    {
        UpdateSelection(_draw, drawModeSelected);
    }

    private void FromChannelModeSelected_Changed(bool fromChannelModeSelected)
    {
        UpdateSelection(_fromChannel, fromChannelModeSelected);
    }

    private void BitStreamModeSelected_Changed(bool bitStreamModeSelected)
    {
        UpdateSelection(_bitStream, bitStreamModeSelected);
    }

    private void EditModeSelected_Changed(bool editModeSelected)
    {
        UpdateSelection(_edit, editModeSelected);
    }
}
