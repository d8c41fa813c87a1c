/*
 * Edits a binary bit-stream string through a framed single-line entry under a localized label,
 * keeping the entry's text and the view model's AwgBitStreamValue equal in both directions. Typing
 * fires the entry's Changed event, which stores the text in the view model. A change of that
 * property comes back through AttachMethodUp and rewrites the entry. Both directions compare
 * before writing, so one edit makes a single round trip. If ErrorsChanged fires while HasErrors is
 * true, the entry is set back to the view model's current value. Dispose releases a single
 * CompositeDisposable holding the entry, the CSS providers, the bindings and the handler unhook
 * actions.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Awg.OptionsPanel.BitStream;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews;

/// <summary>
/// View for <see cref="AwgBinaryBitStreamViewModel" />
/// </summary>
internal sealed class AwgBinaryBitStreamView : VBox
{
  #region Fields

  private readonly CompositeDisposable disposables = new ();
  private readonly AwgBinaryBitStreamViewModel viewModel;

  private Label label;
  private NoClickThroughEntry viewModelEntry;

  #endregion

  #region Constructors

  /// <summary>Initializes a new instance of the <see cref="AwgBinaryBitStreamView" /> class.</summary>
  /// <param name="vm">The view model.</param>
  public AwgBinaryBitStreamView(AwgBinaryBitStreamViewModel vm)
  {
    this.viewModel = vm;
    this.InitializeComponents();
    this.InitializeBindings();
    // Runs after components and bindings, so the handlers are already in place for anything it
    // raises.
    this.viewModel.Invalidate();
  }

  #endregion

  #region Instance Methods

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
    };

    this.disposables.Add(this.viewModelEntry);

    // The matching unhook is queued as a dispose action right away, so disposing the view also
    // removes this handler.
    this.viewModelEntry.Changed += OnViewModelEntryChanged;
    this.disposables.AddDisposeAction(this.OnUnhookViewModelEntryChanged);

    this.PackStart(this.viewModelEntry, false, false, 0);

    this.SetupThemes();
  }

  private void InitializeBindings()
  {
    this.viewModel.ErrorsChanged += OnViewModelErrorsChanged;
    this.disposables.AddDisposeAction(this.OnUnhookViewModelErrorsChanged);

    // InitializeComponents must have run first, since these bindings use the label and the entry
    // it creates.
    this.disposables.Add(this.label.Localize("SigGen.BinaryLabel"));
    this.disposables.Add(
      this.viewModel.AttachMethodUp<AwgBinaryBitStreamViewModel, string>(() => this.viewModel.AwgBitStreamValue
                                                                           , this.OnViewModelBitStreamChanged));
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
    // Acts only while errors exist; when errors are cleared, the entry keeps the text as typed.
    if (this.viewModel.HasErrors)
    {
      this.OnViewModelBitStreamChanged(this.viewModel.AwgBitStreamValue);
    }
  }

  private void OnViewModelEntryChanged(object sender, EventArgs e)
  {
    if (this.viewModel.AwgBitStreamValue != this.viewModelEntry.Text)
    {
      this.viewModel.AwgBitStreamValue = this.viewModelEntry.Text;
    }
  }

  private void OnViewModelBitStreamChanged(string newValue)
  {
    // Skips the write when the text already matches, which keeps the entry's own Changed handler
    // from firing again for the echoed value.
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
    this.viewModelEntry.Changed -= OnViewModelEntryChanged;
  }

  private void OnUnhookViewModelErrorsChanged()
  {
    this.viewModel.ErrorsChanged -= OnViewModelErrorsChanged;
  }

  #endregion
}
