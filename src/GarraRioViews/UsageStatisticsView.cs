/*
 * Builds the usage statistics section of the settings: a localized title with a help button above
 * a two-button panel. The "don't share" button runs the Off command and the "share" button runs
 * On, each tied to the view model's Disabled or Enabled state.
 */
using Velbebex.ViewModels.Settings;
using System.Collections.Generic;
using Gtk;
using Pango;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;
using Velbebex.MVVM;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;

namespace GarraRioViews;

internal sealed class UsageStatisticsView : VBox
{
  private readonly CompositeDisposable disposables = new CompositeDisposable();
  private readonly SettingsUsageStatisticsViewModel viewModel;

  public UsageStatisticsView(SettingsUsageStatisticsViewModel viewModel)
  {
    this.viewModel = viewModel;
    this.InitializeComponent();
  }
  
  private static string TitleCss => "\r\n.title_label_colour {\r\n  color: {{MainWindowForegroundColor}};\r\n}";
  
  private void InitializeComponent()
  {
    FixedSizedTextBox label = new GarraRio.GTK.Controls.FixedSizedTextBox()
    {
      Halign = Align.Start,
      Hexpand = false,
      Valign = Align.Fill,
      Vexpand = false,
      MaxWidth = 160,
      MinFontSize = FontSizeVariables.FixedTextMaxFontSize,
      MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
      Ellipsize = EllipsizeMode.None,
      CropText = true
    };
    this.disposables.Add(label);
    this.disposables.Add(label.Localize(() => label.ContentText, "Toolbars.Settings.Preferences.UsageStatisticsLabel"));
    VariableSubstitutionEngine variableSubstitutionEngine = new VariableSubstitutionEngine();
    variableSubstitutionEngine.Define("disabled", new List<GarraRio.GTK.Helpers.Theme.VariableMapping>()
    {
      new GarraRio.GTK.Helpers.Theme.VariableMapping(new GarraRio.GTK.Helpers.Theme.GtkVersion?(new GarraRio.GTK.Helpers.Theme.GtkVersion(3, 18, new uint?())), "insensitive"),
      new GarraRio.GTK.Helpers.Theme.VariableMapping((GarraRio.GTK.Helpers.Theme.GtkVersion?) null, "disabled")
    });
    ThemeCssProvider themeProvider = new ThemeCssProvider(UsageStatisticsView.TitleCss, variableSubstitutionEngine);
    this.disposables.Add(themeProvider);
    List<string> widgetClasses = new List<string>();
    widgetClasses.Add("velbebex_medium_font_size");
    widgetClasses.Add("title_label_colour");
    themeProvider.ThemeWidget(label, widgetClasses, false);
    ContextHelpButton helpButton = new ContextHelpButton("ContextHelp.UsageStatistics", "IconsImages.General_InfoButton_alpha_40x40", "");
    this.disposables.Add(helpButton);
    helpButton.MarginLeft = 8;
    HBox titleBox = new HBox();
    this.disposables.Add(titleBox);
    titleBox.PackStart(label, false, false, 0U);
    titleBox.PackStart(helpButton, false, false, 0U);
    ButtonPanel<SettingsUsageStatisticsViewModel> buttonPanel = new ButtonPanel<SettingsUsageStatisticsViewModel>(this.viewModel)
    {
      Expand = false,
      HeightRequest = 22,
      Halign = Align.Start,
      WidthRequest = 190,
      MarginTop = 5,
      MarginBottom = 15
    };
    this.disposables.Add(buttonPanel);
    Button offButton = buttonPanel.CreateButton(this.viewModel.Off, vm => vm.Disabled, "CommonTerms.DontShare", 0, true, false, -1, -1, true, true);
    this.disposables.Add(offButton);
    Button onButton = buttonPanel.CreateButton(this.viewModel.On, vm => vm.Enabled, "CommonTerms.Share", 1, false, true, -1, -1, true, true);
    this.disposables.Add(onButton);
    this.PackStart(titleBox, true, true, 0U);
    this.PackStart(buttonPanel, true, true, 0U);
  }
  
  protected override void Dispose(bool disposing)
  {
    if (disposing)
      this.disposables.Dispose();
    base.Dispose(disposing);
  }
}
