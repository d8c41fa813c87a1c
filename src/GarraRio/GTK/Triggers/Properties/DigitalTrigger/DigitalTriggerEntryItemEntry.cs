/*
 * Shows one cell of an indexed row of entries, bound by reflection to a string property and a
 * delete flag on a view model. Typing and the Space, Backspace, Delete and arrow keys write to
 * those properties rather than editing the buffer. The buffer is refreshed only when the view
 * model reports that the text property changed. Moving between cells is left to whoever handles
 * FocusPassRequested, which gets the target index (this cell's index plus or minus one) and
 * whether that cell should be cleared; GiveFocus is the matching call on the receiving cell.
 */
using GarraRio.GTK.Helpers.Events;
using GarraRioViews;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using Gtk;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace GarraRio.GTK.Triggers.Properties.DigitalTrigger;

public class DigitalTriggerEntryItemEntry<TViewModel> : Entry where TViewModel : ViewModelBase {
  /// <summary>
  /// Resolved once for all instances; view-model change notifications are observed on its main
  /// scheduler, so UpdateText runs there.
  /// </summary>
  private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

  private          ViewModelBase       _viewModel;
  private readonly PropertyInfo        _textProperty;
  private readonly PropertyInfo        _deletePointProperty;
  private readonly CompositeDisposable _disposables = new CompositeDisposable();
  /// <summary>
  /// Set only while UpdateText writes the buffer; PassFocus does nothing while it is true, so a
  /// focus pass raised during that write is dropped.
  /// </summary>
  private          bool                _isUpdatingText;
  private readonly int                 _index;

  #region Initialization

  private        string         _style = @"
.entryBox {
  border-color: {{TextBoxEnabledBorderColor}};
  border-style: solid;
  border-width: 1px;
  color: {{MainWindowForegroundColor}};
  font-size: {{$smallFont}};
  padding: 1
}
";

  internal event PassFocusActionHandler FocusPassRequested;

  /// <summary>
  /// Both expressions must be a plain property access such as vm =&gt; vm.Text; any other body
  /// fails the MemberExpression cast, and a field gives a null PropertyInfo. The properties are
  /// read and written on vm, so vm must have them even though it is typed as ViewModelBase.
  /// </summary>
  public DigitalTriggerEntryItemEntry(ViewModelBase vm, Expression<Func<TViewModel, string>> textProperty, Expression<Func<TViewModel, bool>> deletePointProperty, int index) {
    _viewModel           = vm;
    _textProperty        = ((MemberExpression)textProperty.Body).Member as PropertyInfo;
    _deletePointProperty = ((MemberExpression)deletePointProperty.Body).Member as PropertyInfo;
    _index               = index;
    Xalign               = 0.5f;

    InitializeBinding();
    StyleUI();
  }

  private void InitializeBinding() {
    // Only notifications naming the text property refresh the buffer; the UpdateText call after
    // subscribing shows the current value without waiting for a change.
    _disposables.Add(_viewModel.WhenPropertyChanged.ObserveOn(Synchronizer.MainScheduler).Subscribe(OnViewModelPropertyChanged));
    UpdateText();
  }

  private void UpdateText() {
    var text = _textProperty.GetValue(_viewModel) as string;
    _isUpdatingText = true;
    Buffer.Text     = text;
    _isUpdatingText = false;
  }

  private void StyleUI() {
    var cssProvider = new ThemeCssProvider(_style, null);
    _disposables.Add(cssProvider);
    cssProvider.ThemeWidget(this, "entryBox", false);
  }

  #endregion

  #region Event Handlers

  protected override void OnTextInserted(string new_text, ref int position) {
    // The whole inserted text replaces the property value instead of being merged into the buffer;
    // the base insert is not called, and the buffer changes only through UpdateText. A refused
    // character keeps the focus here.
    _textProperty.SetValue(_viewModel, new_text);
    if (new_text.Replace(" ", string.Empty).All(TriggerSettings.IsValidPatternCharacter))
      PassFocus(true);
  }

  protected override void OnFocusGrabbed() {
    base.OnFocusGrabbed();
    // -1 puts the caret after the last character each time the cell gains focus.
    Position = -1;
  }

  protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt) {
    // Returning true marks the button release as handled, so the Entry's default release handling
    // does not run.
    return true;
  }

  protected override bool OnKeyPressEvent(Gdk.EventKey evnt) {
    // Each handled key returns true so the base Entry never sees it, while other keys get the
    // default handling. For example, with index 3, Right requests cell 4 and Left requests cell 2.
    switch (evnt.Key) {
      case Gdk.Key.BackSpace:
        var previousText = _textProperty.GetValue(_viewModel) as string;
        _textProperty.SetValue(_viewModel, string.Empty);
        // Focus moves back (clearing the previous cell) only if this cell was already empty, as
        // Space leaves it; clearing a value keeps focus here.
        if (string.IsNullOrWhiteSpace(previousText))
          PassFocus(false, true);
        return true;
      case Gdk.Key.Delete:
        // Only raises the flag on the view model; this cell's text and focus stay as they are.
        _deletePointProperty.SetValue(_viewModel, true);
        return true;
      case Gdk.Key.space:
        _textProperty.SetValue(_viewModel, string.Empty);
        PassFocus(true);
        return true;
      case Gdk.Key.Left:
        PassFocus(false);
        return true;
      case Gdk.Key.Right:
        PassFocus(true);
        return true;
      default:
        return base.OnKeyPressEvent(evnt);
    }
  }

  private void PassFocus(bool forward, bool deleteEntry = false) {
    if (_isUpdatingText)
      return;

    // Not range-checked here: going back from index 0 requests index -1.
    var targetIndex = forward ? _index + 1 : _index - 1;
    FocusPassRequested?.Invoke(this, new PassFocusActionEventArgs(targetIndex, deleteEntry));
  }

  private void OnViewModelPropertyChanged(string propertyName) {
    if (propertyName == _textProperty.Name)
      UpdateText();
  }

  #endregion

  #region Public Methods

  public void GiveFocus(bool deleteEntry) {
    if (deleteEntry)
      _textProperty.SetValue(_viewModel, string.Empty);

    GrabFocus();
  }

  #endregion

  #region Dispose

  protected override void Dispose(bool disposing) {
    if (disposing)
      _disposables.Dispose();

    base.Dispose(disposing);
  }

  #endregion
}
