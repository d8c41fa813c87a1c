using Gtk;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Helpers.IoC;
using Velbebex.MVVM.GTK;
using System;
using Action = System.Action;
using System.Reactive.Disposables;
using Velbebex.Interfaces.IoC;
using GarraRio.GTK.Controls;
using Velbebex.Services.Localization;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// Character option: a text entry kept in sync with the view model's text, selection and
    /// validity, with backspace and clear buttons.
    /// </summary>
    public class CharactersAdvancedOptionView : AdvancedOptionViewBase
    {
        private readonly CharactersAdvancedOptionViewModel _viewModel;
        private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

        private Entry _entry;
        private FixedBox _fixedBox;
        private Button _del;
        private FixedButton _clearButton;
        /// <summary>
        /// Cleared while the view writes text or selection into the entry, so the resulting GTK
        /// events are not echoed back to the view model.
        /// </summary>
        private bool _isTextWatcherEnabled;
        /// <summary>
        /// Cached selection in character offsets; the end is never less than the start when set
        /// from a selection length of zero or more.
        /// </summary>
        private int _selectionStart;
        private int _selectionEnd;

        private Box _horizontalBoxButtons;

        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public CharactersAdvancedOptionView(CharactersAdvancedOptionViewModel vm) : base(vm)
        {
            _viewModel = vm;
            _isTextWatcherEnabled = true;

            this.InitializeComponents();
            this.AttachChildListeners();
            this.Theme();
        }

        /// <summary>
        /// Initializes all the child widgets and adds them to the panel
        /// </summary>
        private void InitializeComponents()
        {
            // The buttons must exist before they are packed into the row below.
            this.SetupEntryBox();
            this.SetupDelButton();
            this.SetupClearButton();

            _horizontalBoxButtons = new HBox();
            _horizontalBoxButtons.Add(_fixedBox);
            _horizontalBoxButtons.Add(_del);
            _horizontalBoxButtons.Add(_clearButton);
            _horizontalBoxButtons.MarginTop = 5;

            this.Add(_horizontalBoxButtons);

            this.ShowAll();
        }

        private void SetupEntryBox()
        {
            _entry = new Entry()
            {
                HeightRequest = 22,
                Hexpand = true,
                Halign = Align.Fill
            };

            _fixedBox = new FixedBox(true, false)
            {
                WidthRequest = 88,
            };
            _fixedBox.Add(_entry);

            _subscriptions.Add(_fixedBox);
        }

        private void SetupClearButton()
        {
            var CharacterLabel = new GarraRio.GTK.Controls.FixedSizedTextBox()
            {
                Halign = Align.Center,
                Hexpand = false,
                Valign = Align.Fill,
                Vexpand = false,
                MaxWidth = 45,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                Ellipsize = Pango.EllipsizeMode.Middle,
                CropText = true,
            };
            this._subscriptions.Add(CharacterLabel);
            this._subscriptions.Add(CharacterLabel.Localize(() => CharacterLabel.ContentText, "CommonTerms.Clear"));

            this._clearButton = new FixedButton(CharacterLabel, true, true) { MarginLeft = 4, WidthRequest = 45, HeightRequest = 22 };

            _subscriptions.Add(_clearButton);
        }

        /// <summary>
        /// Set up the delete button to delete an entire character from the entry box
        /// </summary>
        private void SetupDelButton()
        {
            _del = new ThemedImageButton("IconsImages.Backspace_alpha_88x64", false, 22, 16, Align.Center, Align.Center)
            {
                MarginLeft = 4,
                WidthRequest = 45,
                HeightRequest = 22
            };

            _subscriptions.Add(_del);
        }

        /// <summary>
        /// Attach listeners to the entry box
        /// </summary>
        private void AttachChildListeners()
        {
            // Handlers are kept in locals so the same delegates can be removed on dispose.
            TextInsertedHandler insertedHandler = (o, args) => this.OnTextInserted(args);
            this._entry.TextInserted += insertedHandler;                        // Attach listener to entry box text insert event
            TextDeletedHandler deletedHandler = (o, args) => this.OnTextDeleted(args);
            this._entry.TextDeleted += deletedHandler;                          // Attach listener to entry box text deleted event
            MoveCursorHandler cursorHandler = this.HandleCursorMoved;
            this._entry.MoveCursor += cursorHandler;                            // Attach listener to entry box cursor move event
            ButtonReleaseEventHandler buttonHandler = this.OnButtonReleaseEvent;
            this._entry.ButtonReleaseEvent += buttonHandler;                    // Attach listener to entry box button release event
            var disposables = new CompositeDisposable();
            disposables.Add(Disposable.Create(() => this._entry.TextInserted -= insertedHandler));
            disposables.Add(Disposable.Create(() => this._entry.TextDeleted -= deletedHandler));
            disposables.Add(Disposable.Create(() => this._entry.MoveCursor -= cursorHandler));
            disposables.Add(Disposable.Create(() => this._entry.ButtonReleaseEvent -= buttonHandler));

            // The view model's text, validity and selection drive the entry; the buttons send
            // backspace and clear to the view model.
            disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.CharacterInput, this.SetEntryText));
            disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.IsValid, this.OnViewModelValidityChanged));
            disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.SelectionStart, this.OnSelectionStartChanged));
            disposables.Add(this._viewModel.AttachMethodUp(() => this._viewModel.SelectionLength, this.OnSelectionLengthChanged));
            disposables.Add(this._del.AttachObserver(this._viewModel.Backspace));
            disposables.Add(this._clearButton.AttachObserver(this._viewModel.ClearText));

            this._subscriptions.Add(disposables);

            // Raises the attached values at once so the entry starts in the view model's current
            // state.
            this._viewModel.Invalidate();
        }

        /// <summary>
        /// Process any request to change the cursor position
        /// </summary>
        /// <param name="targetCursorPosition"></param>
        private void OnSelectionStartChanged(int targetCursorPosition)
        {
            this.SetSelectedTextRegion(targetCursorPosition, this._viewModel.SelectionLength);
        }

        /// <summary>
        /// Process any request to change the selected text length
        /// </summary>
        /// <param name="targetSelectionLength"></param>
        private void OnSelectionLengthChanged(int targetSelectionLength)
        {
            this.SetSelectedTextRegion(this._viewModel.SelectionStart, targetSelectionLength);
        }

        /// <summary>
        /// When the button has been released, ensure that the new text selection is shown to the vm
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="buttonPressEvent"></param>
        private void OnButtonReleaseEvent(object obj, ButtonReleaseEventArgs buttonPressEvent)
        {
            this.DetermineSelectedText();
            // Returning true marks the release as handled, so default handling does not run after
            // the selection is read.
            buttonPressEvent.RetVal = true;
        }

        /// <summary>
        /// When text has been inserted, ensure that the new text selection is shown to the vm
        /// </summary>
        /// <param name="textInsertedArgs"></param>
        private void OnTextInserted(Gtk.TextInsertedArgs textInsertedArgs)
        {
            if (this._isTextWatcherEnabled)
            {
                var insertedTextLength = textInsertedArgs.NewTextLength;
                // When the insert is at or before the caret plus the inserted length, the caret
                // moves past the new text and the selection collapses. Example: caret 2, inserting
                // 1 character at 2 moves the caret to 3.
                if ((this._selectionStart + insertedTextLength) >= textInsertedArgs.Position)
                {
                    this._selectionStart += insertedTextLength;
                    this._selectionEnd = this._selectionStart;
                }
                // The whole entry text is pushed, not just the inserted part.
                this._viewModel.CharacterInput = this._entry.Text;
                this.SetSelectedTextRegion();
            }
        }

        /// <summary>
        /// When text has been deleted, ensure that the new text selection is shown to the vm
        /// </summary>
        /// <param name="textDeletedArgs"></param>
        private void OnTextDeleted(Gtk.TextDeletedArgs textDeletedArgs)
        {
            if (this._isTextWatcherEnabled)
            {
                // A delete at or before the caret moves the caret to the delete start and
                // collapses the selection; deletes after the caret leave it unchanged.
                if (this._selectionStart >= textDeletedArgs.StartPos)
                {
                    this._selectionStart = textDeletedArgs.StartPos;
                    this._selectionEnd = this._selectionStart;
                }
                _viewModel.CharacterInput = _entry.Text;
                this.SetSelectedTextRegion();
            }
        }

        /// <summary>
        /// Length is end minus start; example: start 1, end 4 gives length 3.
        /// </summary>
        private void SetSelectedTextRegion()
        {
            this._viewModel.SelectionStart = this._selectionStart;
            this._viewModel.SelectionLength = this._selectionEnd - this._selectionStart;
        }

        /// <summary>
        /// When the cursor has been moved, ensure that the new text selection is shown to the vm
        /// </summary>
        /// <param name="o"></param>
        /// <param name="moveCursorArgs"></param>
        private void HandleCursorMoved(object o, MoveCursorArgs moveCursorArgs)
        {
            this.DetermineSelectedText();
        }

        /// <summary>
        /// Update the text selection range and update the vm
        /// </summary>
        private void DetermineSelectedText()
        {
            if (!this._isTextWatcherEnabled)
            {
                return;
            }

            // Reads the live GTK selection into the cached bounds; with no selection both equal
            // the caret.
            this._entry.GetSelectionBounds(out this._selectionStart, out this._selectionEnd);

            var potentiallyNewSelectionLength = this._selectionEnd - this._selectionStart;
            // Each value is only written when it changed, to limit change notifications back to
            // the view model.
            if (potentiallyNewSelectionLength != this._viewModel.SelectionLength)
            {
                this._viewModel.SelectionLength = potentiallyNewSelectionLength;
            }
            if (this._selectionStart != this._viewModel.SelectionStart)
            {
                this._viewModel.SelectionStart = this._selectionStart;
            }
        }

        /// <summary>
        /// Set the entry text
        /// </summary>
        /// <param name="text"></param>
        private void SetEntryText(string text)
        {
            // The text is only set if it differs, so an equal text does not raise delete and
            // insert events; the selection is then restored from the cache.
            this.ExecuteActionOnUiThread(() =>
            {
                if (_entry.Text != text)
                {
                    _entry.Text = text;
                }
                _entry.GrabFocus();
                _entry.SelectRegion(_selectionStart, _selectionEnd);
            }
            );
        }

        /// <summary>
        /// Execute an action on the Gtk+ Ui thread with the text watcher temporarily disabled
        /// </summary>
        /// <param name="action"></param>
        private void ExecuteActionOnUiThread(Action action)
        {
            this._synchronizer.InvokeOnMainThread(() =>
            {
                try
                {
                    // The finally block re-enables the watcher even when the action throws, so the
                    // entry does not stay ignored.
                    this._isTextWatcherEnabled = false;
                    action();
                }
                finally
                {
                    this._isTextWatcherEnabled = true;
                }
            }
            );
        }

        /// <summary>
        /// Show or hide the invalid state colours as defined in our theme
        /// </summary>
        /// <param name="validity"></param>
        private void OnViewModelValidityChanged(bool validity)
        {
            // Swaps the valid and invalid classes so exactly one of them applies.
            if (validity)
            {
                if (_entry.StyleContext.HasClass("invalid")) _entry.StyleContext.RemoveClass("invalid");
                _entry.StyleContext.AddClass("valid");
            }
            else
            {
                if (_entry.StyleContext.HasClass("valid")) _entry.StyleContext.RemoveClass("valid");
                _entry.StyleContext.AddClass("invalid");
            }
        }

        /// <summary>
        /// Override the selection start and selection length of the text box with the text watcher disabled
        /// </summary>
        /// <param name="start"></param>
        /// <param name="length"></param>
        private void SetSelectedTextRegion(int start, int length)
        {
            this.ExecuteActionOnUiThread(() =>
            {
                // The cache is updated before SelectRegion so any events raised during it see the
                // new bounds.
                this._selectionStart = start;
                this._selectionEnd = start + length;
                this._entry.SelectRegion(this._selectionStart, this._selectionEnd);
            }
            );
        }

        /// <summary>
        /// Apply theme to the widget
        /// </summary>
        private void Theme()
        {
            // Placeholders in braces are filled from the theme by the provider; the invalid class
            // draws an error-coloured border.
            const string cssOverrides = @"
        .entry {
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
        }";

            var csspw = new ThemeCssProvider(cssOverrides, null);
            this._subscriptions.Add(csspw);
            csspw.ThemeWidget(_del, "bordered-image-button", false);
            // The entry starts with the valid class, and the line below corrects it from the view
            // model's current validity.
            csspw.ThemeWidget(_entry, new string[] { "velbebex_medium_font_size", "entry", "valid" }, false);
            OnViewModelValidityChanged(_viewModel.IsValid);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscriptions.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
