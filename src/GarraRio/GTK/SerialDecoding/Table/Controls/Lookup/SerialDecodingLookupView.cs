/*
 * A themed image button that opens a popover holding the lookup controls. The popover's grid
 * stacks four rows in one column: a title with a context-help button, a toggle view for the view
 * model's LookupItemToggle, a load-template button and a create-template button. Layout is built
 * first, with theming applied at its end, and the localisation and command bindings are attached
 * afterwards. Every created widget, the popover and the CSS provider are collected in one
 * CompositeDisposable. Dispose hides the popover before releasing them.
 */
namespace GarraRio.GTK.SerialDecoding.Table.Controls.Lookup;

using System.Collections.Generic;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup;
using GarraRioViews;

public class SerialDecodingLookupView : ThemedImageLabelButton
{
  /// <summary>
  /// The {{$disabled}} placeholder in the .fv rule is defined in initTheming, which maps it to a
  /// pseudo-class name.
  /// </summary>
  private static string s_themeCss = @"
@define-color fv_fg_normal {{ButtonNormalForegroundColor}};
@define-color fv_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fv_fg_disabled {{ButtonDisabledForegroundColor}};
@define-color fv_fg_hover {{ButtonHoverForegroundColor}};

@define-color fv_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fv_bg_pressed {{ButtonPressedBackgroundColor}};
@define-color fv_bg_disabled {{ButtonDisabledBackgroundColor}};
@define-color fv_bg_hover {{ButtonHoverBackgroundColor}};

@define-color fv_border_normal {{ButtonNormalBorderColor}};
@define-color fv_border_disabled {{ButtonDisabledBorderColor}};

@define-color fv_popup_background {{DialogBackgroundColor}};
@define-color fv_popup_foreground {{DialogForegroundColor}};
.fv {
  color: @fv_fg_normal;
  background: @fv_bg_normal;
  border-radius: {{$normalCornerRadius}};
  border: 1px solid @fv_border_normal;
  padding: 2px;
}

.fv:hover {
  color: @fv_fg_hover;
  background: @fv_bg_hover;
}

.fv:active {
  color: @fv_fg_pressed;
  background: @fv_bg_pressed;
}

.fv:{{$disabled}} {
  color: @fv_fg_normal;
  background: @fv_bg_normal;
}

.fv_popupFont {
  font-size: {{$xsmallFont}}; 
  color: @fv_popup_foreground;
}
";
  private readonly Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupViewModel _vm;
  private ThemedPopover _popover;
  private Grid _popupGrid;
  /// <summary>
  /// The view locator is resolved from the IoC container when the field is initialised, which
  /// happens before the constructor body runs.
  /// </summary>
  private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
  private FixedTextButton _createTemplateButton;
  private FixedTextButton _loadTemplateButton;
  private ContextHelpButton _helpButton;
  private Label _titleLabel;

  private readonly CompositeDisposable _disposables = [];

  public SerialDecodingLookupView(Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupViewModel vm)
    : base("SerialDecoding.DataToText", "IconsImages.SerialDecoding_Link_104x64", PositionType.Right,
      false, 24, 16, Align.Center, Align.Center, 5, 5, "mediumFont")
  {
    _vm = vm;

    initLayout();
    initBindings();
  }

  private void initLayout()
  {
    Rounded = true;
    Hexpand = false;
    HeightRequest = 22;
    WidthRequest = 40;

    // The popup grid asks for 150 pixels of width, and SerialDecodingLookupGrid caps any width it
    // is allocated at 300.
    _popupGrid = new SerialDecodingLookupGrid(300)
    {
      ColumnHomogeneous = true,
      RowHomogeneous = false,
      WidthRequest = 150
    };

    _disposables.Add(_popupGrid);

    _helpButton = new ContextHelpButton(
      "SerialDecoding.LookupContextHelpText",
      "IconsImages.General_InfoButton_alpha_40x40",
      "")
        {
          Halign = Align.Start,
          Margin = 0,
          Valign = Align.Center,
          Vexpand = false
        };

    _disposables.Add(_helpButton);

    _titleLabel = new Label
    {
      Halign = Align.End,
      MarginTop = 0,
      MarginLeft = 5,
      MarginBottom = 5,
      MarginRight = 10,
    };

    // Header row: the title expands inside the box, and the help button sits beside it at its
    // natural size.
    HBox lhb = new()
    {
      Halign = Align.Center,
      Hexpand = false,
      Margin = 5,
    };

    lhb.PackStart(_titleLabel, true, false, 0);
    lhb.PackStart(_helpButton, false, false, 0);
    _popupGrid.Attach(lhb, 0, 0, 1, 1);

    // The toggle's view is chosen from the runtime type of LookupItemToggle, and the grid places
    // it in row 1 under the header.
    Widget vw = _viewLocator.CreateView(_vm.LookupItemToggle.GetType(), _vm.LookupItemToggle) as Widget;

    _disposables.Add(vw);
    _popupGrid.Attach(vw, 0, 1, 1, 1);

    vw.MarginLeft = 5;
    vw.MarginRight = 5;
    vw.MarginBottom = 10;

    _loadTemplateButton = new FixedTextButton(false, true)
    {
      Hexpand = true,
      Vexpand = true,
      Halign = Align.Fill,
      Valign = Align.Fill,
      HeightRequest = 22,
      MaxFontSize = FontSizeVariables.SmallFontSize,
      MinFontSize = FontSizeVariables.ExtraSmallFontSize,
      MarginLeft = 5,
      MarginRight = 5,
      MarginBottom = 5
    };

    _disposables.Add(_loadTemplateButton);
    _popupGrid.Attach(_loadTemplateButton, 0, 2, 1, 1);

    _createTemplateButton = new FixedTextButton(false, true)
    {
      Hexpand = true,
      Vexpand = true,
      Halign = Align.Fill,
      Valign = Align.Fill,
      HeightRequest = 22,
      MaxFontSize = FontSizeVariables.SmallFontSize,
      MinFontSize = FontSizeVariables.ExtraSmallFontSize,
      MarginLeft = 5,
      MarginRight = 5,
      MarginBottom = 5
    };

    _disposables.Add(_createTemplateButton);
    _popupGrid.Attach(_createTemplateButton, 0, 3, 1, 1);

    // The popover is anchored to this button and opens above it, with the whole grid as its
    // content.
    _popover = new ThemedPopover(this)
    {
      Position = PositionType.Top,
      Child = _popupGrid
    };

    _disposables.Add(_popover);

    initTheming();
  }

  private void initTheming()
  {
    // The "disabled" variable has two entries: one pairs GTK 3.18 with "insensitive", and the
    // other, with a null version, pairs with "disabled". This lets the same CSS name the disabled
    // state under either spelling.
    var disabledSubstitutions = new VariableSubstitutionEngine();
    disabledSubstitutions.Define("disabled", new List<VariableMapping>
    {
      new VariableMapping(new GtkVersion(3, 18), "insensitive"),
      new VariableMapping(null, "disabled"),
    });

    ThemeCssProvider tph = new(s_themeCss, disabledSubstitutions);

    _disposables.Add(tph);

    // Applies the CSS classes: fv to the button, fv_popup to the grid and fv_popupFont to the
    // title.
    tph.ThemeWidget(this, "fv");
    tph.ThemeWidget(_popupGrid, "fv_popup");
    tph.ThemeWidget(_titleLabel, "fv_popupFont");
  }

  private void initBindings()
  {
    // Each popup button gets a localised label and forwards its clicks to the matching view-model
    // command; the title text is localised as well.
    _disposables.Add(_createTemplateButton.Localize(() => _createTemplateButton.Label, "SerialDecoding._linkMenuTemplate.Text"));
    _disposables.Add(_createTemplateButton.AttachObserver(_vm.CreateTemplate));

    _disposables.Add(_loadTemplateButton.Localize(() => _loadTemplateButton.Label, "Toolbars.OpenMenuLabel"));
    _disposables.Add(_loadTemplateButton.AttachObserver(_vm.LoadTemplate));

    _disposables.Add(_titleLabel.Localize(() => _titleLabel.Text, "SerialDecoding.DataToText"));
  }

  /// <summary>
  /// Every mouse-button release on this button shows the popover and then lets the base button
  /// handle the event.
  /// </summary>
  protected override bool OnButtonReleaseEvent(EventButton evnt)
  {
    _popover.ShowAll();

    return base.OnButtonReleaseEvent(evnt);
  }

  private void hidePopover()
  {
    _popover.Hide();
  }

  protected override void Dispose(bool disposing)
  {
    // The popover is hidden before the disposables, which include the popover itself, are
    // disposed.
    if(disposing)
    {
      if (_popover != null)
      {
        hidePopover();
      }
      
      _disposables.Dispose();
    }

    base.Dispose(disposing);
  }
}
