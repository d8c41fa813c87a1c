/*
 * Lets the user pick between free-hand and line drawing with two themed image buttons below a
 * localized label, acting as a pair of toggles. A click on either button is handed to the view
 * model's SelectFree or SelectLine observer. The view model's FreeSelected and LineSelected flags
 * flow back into SetButtonSelected, which marks the matching button and gives it the
 * toggleButtonSelected style class. The constructor builds the widgets, then the bindings, then
 * the theming, and calls Invalidate only after all three.
 */
#region Using Directives

using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg.OptionsPanel.Draw;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

#endregion

namespace GarraRio.GTK.Awg.OptionsPanel.Draw;

/// <summary>
/// Front view for <see cref="AwgDrawTypeViewModel"/>
/// </summary>
public class AwgDrawTypeView : Grid
{
  /// <summary>
  /// Localization keys for the label and button captions, and resource names of the two button
  /// icons.
  /// </summary>
  private const string DrawTypeLabelKey = "SigGen.AwgDrawTypeLabel";
  private const string FreeDrawLabelKey = "SigGen.AwgDrawType.Free";
  private const string FreeDrawIconPath = "IconsImages.Awg_FreeDraw_104x64";
  private const string LineDrawLabelKey = "SigGen.AwgDrawType.Line";
  private const string LineDrawIconPath = "IconsImages.Awg_LineDraw_104x64";

  private readonly CompositeDisposable disposables = new ();
  private readonly AwgDrawTypeViewModel viewModel;
  private Label drawTypeLabel;
  private ThemedImageLabelButton freeHandDrawButton;
  private ThemedImageLabelButton lineDrawButton;

  /// <summary>
  /// CSS template for both buttons. The icon_button rules also reach the image and label inside
  /// each button, and toggleButtonSelected swaps in the selected colors while still giving way to
  /// the hover and pressed colors.
  /// </summary>
  private readonly string iconButtonStyleResource = @"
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

  /// <summary>Initializes a new instance of the <see cref="AwgDrawTypeView" /> class.</summary>
  public AwgDrawTypeView(AwgDrawTypeViewModel vm)
  {
    this.viewModel = vm;
    this.InitializeComponent();
    this.SetupBindings();
    this.SetupTheming();
    this.viewModel.Invalidate();
  }

  /// <summary>
  /// Builds two rows: the label in row 0 and, in row 1, a nested grid with the free-hand button in
  /// column 0 and the line button in column 1, whose facing 2-pixel margins leave a 4-pixel gap.
  /// </summary>
  private void InitializeComponent()
  {
    this.drawTypeLabel = new Label
    {
      Halign = Align.Start,
      HeightRequest = 15,
      MarginBottom = 5
    };
    this.disposables.Add(this.drawTypeLabel.Localize(DrawTypeLabelKey));
    var horizontalGrid = new Grid();

    this.freeHandDrawButton = this.CreateImageButton(FreeDrawLabelKey, FreeDrawIconPath);

    this.lineDrawButton = this.CreateImageButton(LineDrawLabelKey, LineDrawIconPath);

    this.freeHandDrawButton.MarginRight = 2;
    this.lineDrawButton.MarginLeft      = 2;
    horizontalGrid.Attach(this.freeHandDrawButton, 0, 0, 1, 1);
    horizontalGrid.Attach(this.lineDrawButton,     1, 0, 1, 1);
    var labelCssProvider = new ThemedCssProvider();
    this.disposables.Add(labelCssProvider);
    labelCssProvider.ThemeWidget(this.drawTypeLabel);

    this.Attach(this.drawTypeLabel, 0, 0, 1, 1);
    this.Attach(horizontalGrid,     0, 1, 1, 1);
  }

  private void SetupBindings()
  {
    // Each button gets two bindings: clicks go out to the view model's observer, and the selected
    // flag comes back into the button's state.
    this.disposables.Add(this.freeHandDrawButton.AttachObserver(this.viewModel.SelectFree));
    this.disposables.Add(
      this
      .freeHandDrawButton
      .AttachMethodUp<bool>(
        this.viewModel,
        () => this.viewModel.FreeSelected,
        this.SetFreehandSelected));
    this.disposables.Add(this.lineDrawButton.AttachObserver(this.viewModel.SelectLine));
    this.disposables.Add(
      this
      .lineDrawButton
      .AttachMethodUp<bool>(
        this.viewModel,
        () => this.viewModel.LineSelected,
        this.SetLineSelected));
  }

  private void SetupTheming()
  {
    // Supplies the value of {{$disabled}} in the button CSS: insensitive, the pseudo-class name
    // GTK used before 3.20, mapped to version 3.18, and disabled as the entry with no version.
    var replacementVariables = new VariableSubstitutionEngine();
    replacementVariables.Define(
      "disabled",
      new List<VariableMapping>
      {
        new (new GtkVersion(3, 18), "insensitive"),
        new (null, "disabled")
      });

    var cssProvider = new ThemeCssProvider(this.iconButtonStyleResource, replacementVariables);
    this.disposables.Add(cssProvider);
    cssProvider.ThemeWidget(this.freeHandDrawButton, "icon_button");
    cssProvider.ThemeWidget(this.lineDrawButton, "icon_button");
  }

  private ThemedImageLabelButton CreateImageButton(string labelKey, string iconPath)
  {
    var button = new ThemedImageLabelButton(
      labelKey,
      iconPath,
      PositionType.Right,
      false,
      24,
      16,
      Align.Center,
      Align.Center,
      5,
      5,
      "mediumFont")
    {
      Rounded = true,
      HeightRequest = 22,
      Hexpand = true,
      Halign = Align.Fill
    };

    // Registering here means every button made by this helper is disposed with the view.
    this.disposables.Add(button);
    return button;
  }

  private void SetButtonSelected(ThemedImageLabelButton buttonToSelect, bool isSelected)
  {
    // IsSelected and the style class are set in the same call, so the button's state and its look
    // change together.
    buttonToSelect.IsSelected = isSelected;

    if (isSelected)
    {
      buttonToSelect.StyleContext.AddClass("toggleButtonSelected");
      return;
    }

    buttonToSelect.StyleContext.RemoveClass("toggleButtonSelected");
  }

  /// <inheritdoc />
  protected override void Dispose(bool disposing)
  {
    // Disposing the composite releases both buttons, the label binding, the click and selection
    // bindings, and both CSS providers.
    if (disposing)
    {
      this.disposables.Dispose();
    }

    base.Dispose(disposing);
  }

  private void SetFreehandSelected(bool isSelected)
  {
    this.SetButtonSelected(this.freeHandDrawButton, isSelected);
  }

  private void SetLineSelected(bool isSelected)
  {
    this.SetButtonSelected(this.lineDrawButton, isSelected);
  }
}
