/*
 * Shows one shortcut category as an expandable section 350 pixels wide. It is titled by the
 * resource key "Shortcuts." plus the category name and holds views for the category's Shortcuts.
 */
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.Settings.Shortcuts;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Reactive.Disposables;
using Gtk;

#nullable enable
namespace GarraRioViews;

internal sealed class ShortcutsCategoryView : VBox
{
  private readonly CompositeDisposable disposables = new CompositeDisposable();
  private readonly ShortcutsCategoryViewModel viewModel;

  public ShortcutsCategoryView(ShortcutsCategoryViewModel viewModel)
  {
    this.viewModel = viewModel;
    this.InitializeComponent();
  }

  private void InitializeComponent()
  {
    this.Visible = true;
    this.Vexpand = false;
    this.Hexpand = true;
    this.Halign = Align.Start;
    this.Valign = Align.Start;
    SubViewExpander child1 = new SubViewExpander(viewModel.Shortcuts, $"Shortcuts.{viewModel.Category}", 1, true, "", Array.Empty<object>())
    {
      Halign = Align.Start,
      Hexpand = false,
      Valign = Align.Start,
      Vexpand = false,
      MarginTop = 5,
      MarginLeft = 5,
      WidthRequest = 350
    };
    this.disposables.Add(child1);
    this.Add(child1);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
      this.disposables.Dispose();
    base.Dispose(disposing);
  }
}
