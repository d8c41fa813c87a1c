/*
 * Displays one shortcut as a row of two labels: the localized shortcut name, then its key binding
 * text. Both labels share one theme provider that colours them with the main window foreground
 * colour and the medium font size.
 */
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.Settings.Shortcuts;
using System.Reactive.Disposables;
using Gtk;

#nullable enable
namespace GarraRioViews;

internal sealed class ShortcutRowView : Grid
{
  private readonly CompositeDisposable disposables = new CompositeDisposable();
  private readonly ShortcutsItemViewModel viewModel;
  
  /// <summary>
  /// ThemeCssProvider fills in the {{MainWindowForegroundColor}} placeholder, and it gets no
  /// substitution engine here.
  /// </summary>
  private const string LabelCss = "\r\n      .labelText {\r\n        color: {{MainWindowForegroundColor}};\r\n      }";

  public ShortcutRowView(ShortcutsItemViewModel viewModel)
  {
    this.viewModel = viewModel;
    this.BuildRow();
  }

  public void BuildRow()
  {
    this.Halign = Align.Start;
    this.Hexpand = false;
    // Leaves room for two 160-pixel labels side by side.
    this.WidthRequest = 320;
    ThemeCssProvider themeProvider = new ThemeCssProvider(ShortcutRowView.LabelCss, (GarraRio.GTK.Helpers.Theme.VariableSubstitutionEngine) null);
    this.disposables.Add(themeProvider);
    HBox rowBox = new HBox()
    {
      Hexpand = false,
      Halign = Align.Start
    };
    this.disposables.Add(rowBox);
    Label bindingLabel = new Label()
    {
      Halign = Align.Start,
      Hexpand = false,
      WidthRequest = 160,
      MarginTop = 5,
      MarginLeft = 10
    };
    this.disposables.Add(bindingLabel);
    // The binding text is shown as given, not localized, and is read only once, so later changes
    // to Binding aren't reflected.
    bindingLabel.Text = this.viewModel.Binding;
    themeProvider.ThemeWidget(bindingLabel, new string[] { "velbebex_medium_font_size", "labelText" }, false);
    Label nameLabel = new Label()
    {
      Xalign = 0f,
      Hexpand = false,
      WidthRequest = 160,
      MarginTop = 5,
      MarginLeft = 10
    };
    this.disposables.Add(nameLabel);
    // The name is a resource key built as "Shortcuts." plus Name; for example, a Name of "Save"
    // looks up "Shortcuts.Save".
    this.disposables.Add(nameLabel.Localize("Shortcuts." + this.viewModel.Name, false));
    themeProvider.ThemeWidget(nameLabel, new string[] { "velbebex_medium_font_size", "labelText" }, false);
    rowBox.PackStart(nameLabel, false, false, 0U);
    rowBox.PackStart(bindingLabel, false, false, 0U);
    this.Attach(rowBox, 0, 0, 1, 1);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
      this.disposables.Dispose();
    base.Dispose(disposing);
  }
}
