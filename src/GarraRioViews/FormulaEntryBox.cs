namespace GarraRioViews;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;

/// <summary>
/// The text entry box that displays the formula for a maths channel.
/// </summary>
internal sealed class FormulaEntryBox: HBox
{
  // -----------------------------------------------------------------
  // READONLY FIELDS --------------------------------------------------
  // -----------------------------------------------------------------
  private readonly MathsFormulaEntryViewModel viewModel;
  /// <summary>
  /// The synchronizer is resolved by a fixed instance name from the shared container, so every box
  /// marshals onto the same main-thread dispatcher.
  /// </summary>
  private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
  private readonly CompositeDisposable disposables;

  // -----------------------------------------------------------------
  // FIELDS -----------------------------------------------------------
  // -----------------------------------------------------------------
  private Entry entry;
  private Button backspaceButton;
  private FixedButton clearFormulaButton;

  // Whether or not the user should be able to alter the selection. When it's false - the user's selection (whether actually set by the user or not) should be ignored.
  private Boolean userCanChangeSelection;

  // The current selection start point in the maths channel's formula.
  private Int32 startPosition;

  // The current end point of the maths channel's formula.
  private Int32 endPosition;

  // CSS to use for styling the formula entry.
  private const String StylingCss =
  """
  .formula_entry {
    color: {{TextBoxFontColor}};
  }

  .invalid {
    border-color: {{CalculatorTextBoxErrorColor}};
    border-style: solid;
    border-width: 1px;
    font-size: {{$mediumFont}};
  }

  .valid {
    border-color: {{ButtonNormalBorderColor}};
    border-style: solid;
    border-width: 1px;
    font-size: {{$mediumFont}};
    padding: 1
  }

  .disabled {
    border-color: {{ButtonDisabledBorderColor}};
    border-style: solid;
    border-width: 1px;
    font-size: {{$mediumFont}};
    padding: 1
  }

  .bordered-image-button {
    border-color: {{ButtonNormalBorderColor}};
    border-style: solid;
    border-width: 1px;
    border-radius: {{$normalCornerRadius}};
  }

  .bordered-image-button:hover {
    background-color: {{MultiStateHoverBackgroundColor}};
  }
  """;

  // -----------------------------------------------------------------
  // CONSTRUCTORS + FINALIZER -----------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Initialises the view.
  /// </summary>
  /// <param name="viewModel">The view model to use as the source of this view's data.</param>
  public FormulaEntryBox(MathsFormulaEntryViewModel viewModel) {
    this.disposables = new();
    // Set up the fields.
    this.viewModel                = viewModel;
    // Starts true so that edits and cursor moves made by the user are reported to the view model;
    // it is only cleared while a view-model-driven update is being applied.
    this.userCanChangeSelection   = true;

    // Try to establish the widget tree for this control.
    this.StructureDocument();

    // Bind to the view model.
    this.Bind();

    // Use the current formula style.
    this.ApplyFormulaStyle();
  }

  // -----------------------------------------------------------------
  // METHODS ----------------------------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Binds the view to the view model it was constructed with.
  /// </summary>
  private void Bind() {
    // Each handler subscribed here has a matching unsubscribe in the disposables below, so
    // disposing the box detaches the entry events before the entry itself goes away.
    entry.TextInserted += this.TextInsertedHandler;
    
    entry.TextDeleted += this.TextDeletedHandler;
    entry.MoveCursor  += this.CursorMovedHandler;
    entry.ButtonReleaseEvent += this.SelectionChangedHandler;

    IDisposable disposable1 = Disposable.Create(new System.Action(() =>
    {
      entry.TextInserted -= this.TextInsertedHandler;
    }));
    IDisposable disposable2 = Disposable.Create(new System.Action(() =>
    {
      entry.TextDeleted -= this.TextDeletedHandler;
    }));
    IDisposable disposable3 = Disposable.Create(new System.Action(() =>
    {
      entry.MoveCursor -= CursorMovedHandler;
    }));
    IDisposable disposable4 = Disposable.Create(new System.Action(() =>
    {
      entry.ButtonReleaseEvent -= SelectionChangedHandler;
    }));

    CompositeDisposable compositeDisposable = new CompositeDisposable();
    compositeDisposable.Add(disposable1);
    compositeDisposable.Add(disposable2);
    compositeDisposable.Add(disposable3);
    compositeDisposable.Add(disposable4);
    // Formula, validity and selection changes from the view model flow back into the entry; any of
    // these may fire while the user is typing, which is why the updates go through
    // TryAndResetSelectionChange.
    compositeDisposable.Add(viewModel.AttachMethodUp(
      () => this.viewModel.Formula,
      new Action<String>(this.TryUpdateText)));
    compositeDisposable.Add(viewModel.AttachMethodUp(
      () => this.viewModel.IsFormulaValid,
      new Action<Boolean>(this.ApplyFormulaStyle)));
    compositeDisposable.Add(viewModel.AttachMethodUp(
      () => this.viewModel.SelectionStart,
      new Action<Int32>(this.UpdateSelection)));
    compositeDisposable.Add(viewModel.AttachMethodUp(
      () => this.viewModel.SelectionLength,
      new Action<Int32>(this.UpdateEndSelection)));
    compositeDisposable.Add(backspaceButton.AttachObserver(this.viewModel.BackspaceCommand));
    compositeDisposable.Add(this.clearFormulaButton.AttachObserver(this.viewModel.ClearFormulaCommand));
    CompositeDisposable compositeDisposable2 = compositeDisposable;
    this.disposables.Add(compositeDisposable2);

    // Invalidate runs last so the attached handlers receive the current formula, validity and
    // selection once all subscriptions exist.
    this.viewModel.Invalidate();
  }

  private void SelectionChangedHandler(Object _, ButtonReleaseEventArgs args) {
    this.CheckSelectionChange();

    // Setting RetVal marks the button release as handled, so it goes no further once the selection
    // has been read.
    args.RetVal = true;
  }

  /// <summary>
  /// Structures the multi-line view content.
  /// </summary>
  private void StructureDocument() {
    this.DefineDocument();
    // The backspace button is packed before the clear button, so it appears first after the entry;
    // packing order here is the on-screen order.
    this.disposables.Add(this.DefineBackspaceButton());
    this.disposables.Add(this.DefineClearFormulaButton());
    this.disposables.Add(this.DefineHelpButton());
  }

  /// <summary>
  /// Defines the contents of the document.
  /// </summary>
  private void DefineDocument() {
    this.entry = new() { WidthRequest = 290, HeightRequest = 22 };
    this.PackStart(this.entry, expand: false, fill: false, padding: 0); 
  }

  /// <summary>
  /// Defines the clear formula button.
  /// </summary>
  private IDisposable DefineClearFormulaButton() {
    var clearTextBox = new FixedSizedTextBox() {
      Halign = Align.Center,
      Hexpand = false,
      Valign = Align.Fill,
      Vexpand = false,
      MaxWidth = 45,
      MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
      Ellipsize = EllipsizeMode.Middle,
      CropText = true
    };
    // The text box is added to the disposables directly, apart from the returned disposable, which
    // only covers the localization and the button.
    this.disposables.Add(clearTextBox);
    IDisposable localization = clearTextBox.Localize(() => clearTextBox.ContentText, "MathsChannels.EditorClearFormula");
    this.clearFormulaButton = new FixedButton(clearTextBox, keepWidth: true, keepHeight: true) { MarginLeft = 4, WidthRequest = 45, HeightRequest = 22 };
    this.PackStart(this.clearFormulaButton, expand: false, fill: true, padding: 0);
    return Disposable.Create(() => {
      localization.Dispose();
      this.clearFormulaButton.Dispose();
    });
  }

  /// <summary>
  /// Defines the backspace button.
  /// </summary>
  private IDisposable DefineBackspaceButton() {
    this.backspaceButton = new ThemedImageButton(
      maskResourceId: "IconsImages.Backspace_alpha_88x64",
      isInverted: false,
      width: 22,
      height: 16,
      gridHorizontalAlign: Align.Center,
      gridVerticalAlign: Align.Center) { MarginLeft = 4, WidthRequest = 45, HeightRequest = 22 };
    this.PackStart(this.backspaceButton, expand: false, fill: true, padding: 0);
    return this.backspaceButton;
  }

  /// <summary>
  /// Defines the context help button.
  /// </summary>
  private IDisposable DefineHelpButton() {
    var widget = new ContextHelpButton(messageResourceId: "ContextHelp.MathsChannelWizard", iconResourceId: "IconsImages.General_InfoButton_alpha_40x40", link: this.viewModel.MathsChannelKnowledgeBaseLink) { Halign = Align.Start, Hexpand = true, Valign = Align.Center, MarginLeft = 8 };
    this.PackStart(widget, expand: false, fill: true, padding: 0);
    return widget;
  }

  /// <summary>
  /// Attempts to update the text in the entry box.
  /// </summary>
  private void TryUpdateText(String text) {
    // Text is only reassigned when it differs, because setting Entry.Text raises delete and insert
    // events; the selection is then restored from the cached positions.
    void SelectExistingText() {
      if (this.entry.Text != text) {
        this.entry.Text = text;
      }
      this.entry.GrabFocus();

      this.entry.SelectRegion(this.startPosition, this.endPosition);
    }

    // Runs with user selection changes suppressed so the programmatic text set and SelectRegion do
    // not feed back into the view model as if the user had edited.
    this.TryAndResetSelectionChange(SelectExistingText);
  }

  /// <summary>
  /// Responds to text inserted into the content of the entry box.
  /// </summary>
  private void TextInsertedHandler(Object sender, TextInsertedArgs args) {
    if (this.userCanChangeSelection) {
      Int32 newTextLength = args.NewTextLength;

      // The cached cursor advances by the inserted length only when the insertion is at or before
      // it, for example a cursor at 3 with 2 characters inserted at 1 moves to 5; the selection
      // collapses to that point.
      if (this.startPosition + newTextLength >= args.Position) {
        this.startPosition += newTextLength;
        this.endPosition = this.startPosition;
      }

      this.viewModel.Formula = this.entry.Text;

      UpdateText();
    }
  }

  /// <summary>
  /// Responds to text deleted from the content of the entry box.
  /// </summary>
  private void TextDeletedHandler(Object sender, TextDeletedArgs args) {
    if (this.userCanChangeSelection) {
      // A deletion at or before the cached start moves the cursor to the deletion point and
      // collapses the selection, for example deleting from 2 with the cursor at 5 leaves both
      // positions at 2.
      if (this.startPosition >= args.StartPos) {
        this.startPosition = args.StartPos;
        this.endPosition = this.startPosition;
      }

      this.viewModel.Formula = this.entry.Text;

      UpdateText();
    }
  }

  /// <summary>
  /// Updates the UI's reported selection in the view model if the user has changed the selection.
  /// </summary>
  private void UpdateText() {
    // Length is end minus start, so a collapsed selection reports zero.
    this.viewModel.SelectionStart = this.startPosition;
    this.viewModel.SelectionLength = this.endPosition - this.startPosition;
  }

  /// <summary>
  /// Responds to the user's cursor moving by checking whether the selection has changed.
  /// </summary>
  private void CursorMovedHandler(Object sender, MoveCursorArgs args) {
    this.CheckSelectionChange();
  }

  /// <summary>
  /// Checks if the position of the cursor has changed, and updates the start and end positions if so.
  /// </summary>
  private void CheckSelectionChange() {
    if (!this.userCanChangeSelection) {
      return;
    }

    // GetSelectionBounds writes straight into the cached fields, so the cache always mirrors the
    // entry after a user move.
    this.entry.GetSelectionBounds(out this.startPosition, out this.endPosition);
    Int32 selectionLength = this.endPosition - this.startPosition;

    // Only differing values are written, to avoid raising view model change notifications that
    // would echo back into UpdateSelection.
    if (selectionLength != this.viewModel.SelectionLength) {
      this.viewModel.SelectionLength = selectionLength;
    }

    if (this.startPosition != this.viewModel.SelectionStart) {
      this.viewModel.SelectionStart = this.startPosition;
    }
  }

  /// <summary>
  /// Responds to the view-model-level selection being changed by updating the visual selection.
  /// </summary>
  private void UpdateSelection(Int32 position) {
    // A start change reuses the view model's current length, and a length change below reuses its
    // current start, so either notification applies the whole range.
    this.UpdateSelection(position, this.viewModel.SelectionLength);
  }

  /// <summary>
  /// Responds to the view-model-level selection being changed by updating the visual selection.
  /// </summary>
  private void UpdateEndSelection(Int32 length) {
    this.UpdateSelection(this.viewModel.SelectionStart, length);
  }

  /// <summary>
  /// Updates the selection to the specified range.
  /// </summary>
  private void UpdateSelection(Int32 start, Int32 length) {
    this.TryAndResetSelectionChange(
      () => {
        this.startPosition = start;
        // The end is start plus length, for example start 4 and length 3 select up to 7.
        this.endPosition = start + length;

        this.entry.SelectRegion(this.startPosition, this.endPosition);
      }
    );
  }

  /// <summary>
  /// Applies the correct style for the formula.
  /// </summary>
  private void ApplyFormulaStyle() {
    // A new provider is made and added to the disposables on each call of this overload.
    ThemeCssProvider provider = new(StylingCss, null);

    this.disposables.Add(provider);

    // The entry starts with the "valid" class; the overload below then swaps valid and invalid to
    // match IsFormulaValid.
    provider.ThemeWidget(this.backspaceButton, "bordered-image-button", false);

    const String VelbebexMediumFontSizeClassName = "velbebex_medium_font_size";
    const String FormulaEntryClassName = "formula_entry";
    const String ValidTextBoxClassName = "valid";

    provider.ThemeWidget(this.entry, new String[] { VelbebexMediumFontSizeClassName, FormulaEntryClassName, ValidTextBoxClassName }, false);

    this.ApplyFormulaStyle(this.viewModel.IsFormulaValid);
  }

  /// <summary>
  /// Disposes of the view.
  /// </summary>
  protected override void Dispose(Boolean disposing) {
    if (disposing) {
      // Dispose of disposables.
      this.disposables.Dispose();
    }
    base.Dispose(disposing);
  }

  private void ApplyFormulaStyle(Boolean isValid) {
    // The two classes are kept mutually exclusive: whichever applies is added after the other is
    // removed.
    if (isValid) {
      if (this.entry.StyleContext.HasClass("invalid")) {
        this.entry.StyleContext.RemoveClass("invalid");
      }
      this.entry.StyleContext.AddClass("valid");
      return;
    }

    if (this.entry.StyleContext.HasClass("valid")) {
      this.entry.StyleContext.RemoveClass("valid");
    }
    this.entry.StyleContext.AddClass("invalid");
  }

  /// <summary>
  /// The flag is reset in finally so an exception in the action cannot leave user selection
  /// tracking switched off; the work always runs on the main thread.
  /// </summary>
  private void TryAndResetSelectionChange(System.Action action) {
    this.synchronizer.InvokeOnMainThread(
      () => {
        try {
          this.userCanChangeSelection = false;
          action();
        }
        finally {
          this.userCanChangeSelection = true;
        }
      }
    );
  }
}
