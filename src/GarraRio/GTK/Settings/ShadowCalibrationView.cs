/*
 * Builds the user calibration panel of a settings page as a one-column grid. The top row holds a
 * title and a context help button, with zero and reset buttons below. CreateLayout makes the
 * widgets and then themes the title, and AttachBindings localizes the texts and wires the buttons
 * to the Zero and Reset commands. Invalidate runs last so the view model pushes its current state
 * into the bound widgets. All widgets, bindings and the theme provider go into one
 * CompositeDisposable, which is released on Dispose.
 */
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using GLib;

namespace GarraRio.GTK.Settings;

public class ShadowCalibrationView : Grid
{
  private readonly ShadowCalibrationViewModel viewModel;
  private readonly CompositeDisposable disposables = new CompositeDisposable();
  private FixedSizedTextBox titleText;
  private FixedButton zeroButton;
  private FixedButton resetButton;
  
  public ShadowCalibrationView(ShadowCalibrationViewModel vm)
  {
    this.viewModel = vm;
    this.CreateLayout();
    this.AttachBindings();
    this.viewModel.Invalidate();
  }
  
  private void CreateLayout()
  {
    this.Hexpand = true;
    this.Vexpand = false;
    this.Halign = Align.Fill;
    this.Valign = Align.Start;
    this.ColumnHomogeneous = true;
    this.WidthRequest = 190;
    // The top row is the title text followed by a help button spaced 8 pixels from it.
    Box child = new Box(Orientation.Horizontal, 0);
    this.titleText = new FixedSizedTextBox()
    {
      Halign = Align.Start,
      Hexpand = false,
      Valign = Align.Center,
      Vexpand = false,
      MaxWidth = 160,
      MinFontSize = FontSizeVariables.FixedTextMaxFontSize,
      MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
      Ellipsize = EllipsizeMode.None,
      CropText = true
    };
    this.disposables.Add(this.titleText);
    ContextHelpButton contextHelpButton = new ContextHelpButton("ContextHelp.ShadowCalibration", "IconsImages.General_InfoButton_alpha_40x40", "");
    this.disposables.Add(contextHelpButton);
    child.PackStart(this.titleText, false, false, 0U);
    child.PackStart(contextHelpButton, false, false, 8U);
    this.disposables.Add(child);
    this.zeroButton = new FixedButton(true, true)
    {
      HeightRequest = 22,
      Valign = Align.Center,
      Halign = Align.Fill,
      MarginTop = 5
    };
    this.disposables.Add(this.zeroButton);
    this.resetButton = new FixedButton(true, true)
    {
      HeightRequest = 22,
      Valign = Align.Center,
      Halign = Align.Fill,
      MarginTop = 5
    };
    this.disposables.Add(this.resetButton);
    // Rows 0 to 2 of the single column are the header, the zero button and the reset button.
    this.Attach(child, 0, 0, 1, 1);
    this.Attach(this.zeroButton, 0, 1, 1, 1);
    this.Attach(this.resetButton, 0, 2, 1, 1);
    // ApplyStyles runs here because it themes titleText, which has to exist first.
    this.ApplyStyles();
  }
  
  private void ApplyStyles()
  {
    VariableSubstitutionEngine substitutionEngine = new VariableSubstitutionEngine();
    // The "disabled" variable gets two mappings for the substitution engine to choose between. One
    // is tied to GTK 3.18 with the value "insensitive", and the other has no version and the value
    // "disabled".
    substitutionEngine.Define("disabled", new List<GarraRio.GTK.Helpers.Theme.VariableMapping>(2)
    {
      new GarraRio.GTK.Helpers.Theme.VariableMapping(new GarraRio.GTK.Helpers.Theme.GtkVersion?(new GarraRio.GTK.Helpers.Theme.GtkVersion(3, 18, new uint?())), "insensitive"),
      new GarraRio.GTK.Helpers.Theme.VariableMapping((GarraRio.GTK.Helpers.Theme.GtkVersion?) null, "disabled")
    });
    ThemeCssProvider themeProvider = new ThemeCssProvider(ShadowCalibrationView.TitleCss, substitutionEngine);
    themeProvider.ThemeWidget(this.titleText, new SingleItemList<string>("title_label_colour"), false);
    this.disposables.Add(themeProvider);
  }
  
  /// <summary>
  /// The {{MainWindowForegroundColor}} and {{$mediumFont}} placeholders are left for the
  /// ThemeCssProvider to fill in.
  /// </summary>
  private static string TitleCss => ".title_label_colour {\r\n  color: {{MainWindowForegroundColor}};\r\n  font-size: {{$mediumFont}};\r\n}";
  
  private void AttachBindings()
  {
    this.disposables.Add(this.titleText.Localize(() => this.titleText.ContentText, "Channel.UserCalibrationHeader"));
    this.disposables.Add(this.zeroButton.Localize("Channel.UserCalibrationZero"));
    // Clicking zero or reset runs the matching view model command. The returned subscriptions are
    // disposed with the view.
    this.disposables.Add(this.zeroButton.AttachObserver(this.viewModel.Zero));
    this.disposables.Add(this.resetButton.Localize("Channel.UserCalibrationReset"));
    this.disposables.Add(this.resetButton.AttachObserver(this.viewModel.Reset));
  }
  
  protected override void Dispose(bool disposing)
  {
    if (disposing)
      this.disposables.Dispose();
    base.Dispose(disposing);
  }
}
