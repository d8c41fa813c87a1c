/*
 * Edits a hex bit-stream string through a single-line entry under a localized label, keeping the
 * entry text and the view model's AwgBitStreamValue in step in both directions. Typing raises the
 * entry's Changed event, which writes the text into the view model. A change of that property is
 * pushed back by AttachMethodUp and rewrites the entry, and each side compares before writing, so
 * the round trip stops after one pass. When ErrorsChanged fires while HasErrors is true, the entry
 * is reset to the view model's current value. Every handler, binding, CSS provider and the entry
 * itself is held in one CompositeDisposable that Dispose releases.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Awg.OptionsPanel.BitStream;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.Awg.OptionsPanel.BitStream;

/// <summary>
/// View for <see cref="AwgHexBitStreamViewModel"/>
/// </summary>
public class AwgHexBitStreamView: VBox
{
  /// <summary>
  /// Owns everything the view must release: the entry, both CSS providers, the localize and
  /// property bindings, and the actions that unhook the two event handlers.
  /// </summary>
  private readonly CompositeDisposable disposables = new ();
  private readonly AwgHexBitStreamViewModel viewModel;

  private Label label;
  private NoClickThroughEntry viewModelEntry;
  
  /// <summary>
  /// Initializes a new instance of the <see cref="AwgHexBitStreamView"/> class.
  /// </summary>
  /// <param name="vm">The view model.</param>
  public AwgHexBitStreamView(AwgHexBitStreamViewModel vm)
  {
    this.viewModel = vm;
    this.InitializeComponents();
    this.InitializeBindings();
    // Called last, once the widgets exist and every handler is attached, so anything it raises
    // reaches them.
    this.viewModel.Invalidate();
  }

  private void InitializeComponents()
  {
    this.label = new Label
    {
      Halign = Align.Start,
      Valign = Align.Start,
      Hexpand = true,
      Vexpand = false,
      HeightRequest = 15,
      MarginBottom = 5,
    };
    this.PackStart(this.label, false, false, 0);

    this.viewModelEntry = new NoClickThroughEntry
    {
      Halign = Align.Fill,
      Valign = Align.Start,
      Hexpand = true,
      Vexpand = false,
      HeightRequest = 22,
      Text = this.viewModel.AwgBitStreamValue,
      HasFrame = true,
      ForceUpperCase = true
    };

    this.disposables.Add(this.viewModelEntry);

    this.viewModelEntry.Changed += this.OnViewModelEntryChanged;
    // Changed is unhooked through a dispose action, so disposing the view detaches the handler
    // along with everything else.
    this.disposables.AddDisposeAction(this.OnUnhookViewModelEntryChanged);

    this.PackStart(this.viewModelEntry, false, false, 0);

    this.SetupThemes();
  }

  private void InitializeBindings()
  {
    this.viewModel.ErrorsChanged += this.OnViewModelErrorsChanged;
    this.disposables.AddDisposeAction(this.OnUnhookViewModelErrorsChanged);

    this.disposables.Add(this.label.Localize("SigGen.HexLabel"));
    this.disposables.Add(this.viewModel.AttachMethodUp<AwgHexBitStreamViewModel, string>(
      () => this.viewModel.AwgBitStreamValue, this.OnViewModelBitStreamChanged));
  }
  
  private void SetupThemes()
  {
    var cssProvider = new ThemedCssProvider();
    var entryCssProvider = new ThemeCssProvider(
      @"
      .validTextBox {
        border-color: {{TextBoxEnabledBorderColor}};
        border-style: solid;
        border-width: 1px;
        color: {{MainWindowForegroundColor}};
        font-size: {{$mediumFont}};
        padding: 1
      }",
      null);

    this.disposables.AddMultipleItems(new IDisposable[] { cssProvider, entryCssProvider });

    cssProvider.ThemeWidget(this.label);
    entryCssProvider.ThemeWidget(this.viewModelEntry, "validTextBox");
  }

  private void OnViewModelErrorsChanged(object sender, DataErrorsChangedEventArgs e)
  {
    if (this.viewModel.HasErrors)
    {
      this.OnViewModelBitStreamChanged(this.viewModel.AwgBitStreamValue);
    }
  }

  private void OnViewModelEntryChanged(object sender, EventArgs e)
  {
    if (this.viewModel.AwgBitStreamValue != this.viewModelEntry.Text)
    {
      // The inequality check ends the echo: setting the property triggers the binding's push back
      // to the entry, which then finds equal text and writes nothing.
      this.viewModel.AwgBitStreamValue = this.viewModelEntry.Text;
    }
  }

  private void OnViewModelBitStreamChanged(string newValue)
  {
    if (this.viewModelEntry.Text != newValue)
    {
      this.viewModelEntry.Text = newValue;
    }
  }
  
  /// <inheritdoc />
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      this.disposables.Dispose();
    }

    base.Dispose(disposing);
  }

  private void OnUnhookViewModelEntryChanged()
  {
    this.viewModelEntry.Changed -= this.OnViewModelEntryChanged;
  }

  private void OnUnhookViewModelErrorsChanged()
  {
    this.viewModel.ErrorsChanged -= this.OnViewModelErrorsChanged;
  }
}
