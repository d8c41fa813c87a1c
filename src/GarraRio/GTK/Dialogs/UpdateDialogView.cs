/*
 * Builds a modal GTK dialog that tells the user an update is available, showing the installed and
 * available versions and the release notes, and asks Yes or No. The constructor stores the view
 * model and makes the dialog transient for the parent window. CreateView then builds the widgets,
 * and BindActions afterwards fills in text and wires handlers; that order must hold because
 * BindActions reads the fields CreateView sets. Either button runs the matching view model command
 * and then disposes the dialog, which detaches the handlers and releases every widget and binding
 * collected in _disposables.
 */
using Gtk;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.Dialogs;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using System;
using Pango;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;
using GarraRio.GTK.DialogService;

namespace GarraRio.GTK.Dialogs
{
    /// <summary>
    /// Updates Notification Dialogue Box 
    /// </summary>
    public class UpdateDialogView : DialogView
    {
        #region Fields
        private readonly UpdateDialogViewModel _viewModel;
        /// <summary>
        /// Resolved from the IoC container as a static field, so a Localizer must be registered
        /// there before this type is first used.
        /// </summary>
        private static readonly Localizer _localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>();
        private Label _messageLabel;
        private Label _releaseNotesLabel;
        private FixedButton _noButton;
        private FixedButton _yesButton;
        /// <summary>
        /// Created only when _tickBoxVisible is true, and every use of it is guarded by the same
        /// flag because otherwise it stays null.
        /// </summary>
        private CheckButton _tickBox;
        /// <summary>
        /// text view to use when use to display release notes
        /// </summary>
        private TextView _releaseNotesView;
        /// <summary>
        /// Holds _releaseNotesView at a requested size of 200 by 200 pixels inside the grid.
        /// </summary>
        private ThemedSlider _releaseNotesSlider;
        private Grid _grid;
        /// <summary>
        /// Set to false in the constructor, so the check box row is neither built nor bound for
        /// this dialog.
        /// </summary>
        private readonly bool _tickBoxVisible;
        /// <summary>
        /// Collects the buttons, the slider, the theme provider and the localization bindings, so
        /// that one Dispose call releases them all.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDialogView" /> class.
        /// </summary>
        /// <param name="vmBase">The vm base.</param>
        /// <param name="parent">The parent.</param>
        public UpdateDialogView(UpdateDialogViewModel vmBase, Gtk.Window parent)
        {
            _viewModel = vmBase;
            _tickBoxVisible = false;
            TransientFor = parent;
            Title = _localizer.GetString("CommonTerms.UpdateDialogHeading");
            // CreateView must run before BindActions, which sets text on the widgets created here
            // and subscribes to them.
            CreateView();
            BindActions();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Createss the view.
        /// </summary>
        private void CreateView()
        {
            // create a grid 
            _grid = new Grid() { ColumnHomogeneous = true };
            // create the buttons
            _noButton = new FixedButton(true, true)
            {
                MarginLeft = 10,           // left margin
                HeightRequest = 40,     // height of the button
                WidthRequest = 80,       // Width of the button
                Halign = Align.Start
            };
            _noButton.DisposeWith(_disposables);

            _yesButton = new FixedButton(true, true)
            {
                MarginRight = 10,            // right margin
                HeightRequest = 40,     // height
                WidthRequest = 80,       // width 
                Halign = Align.End
            };
            _yesButton.DisposeWith(_disposables);

            // No is packed from the start and Yes from the end, and both expand. Combined with
            // their own Halign, this puts No at the left edge and Yes at the right.
            var hbox = new HBox(false, 0);
            hbox.PackStart(_noButton, true, true, 0);
            hbox.PackEnd(_yesButton, true, true, 0);
            hbox.Halign = Align.Fill;

            // create the title labels and text box
            _messageLabel = new Label()
            {
                Halign = Align.Start,
                Selectable = false,
                MarginLeft = 10,
                MarginRight = 10,
                MarginTop = 10,
                WidthRequest = 480,
                Justify = Justification.Fill,
                LineWrap = true,
                LineWrapMode = Pango.WrapMode.Word,
                MaxWidthChars = 40
            };


            _releaseNotesLabel = new Label()
            {
                Halign = Align.Start,
                Selectable = false,
                MarginLeft = 10,
                MarginRight = 10,
                MarginTop = 10,
            };
            // Can not use LabelEx, as need to
            // resize to fit within
            _releaseNotesSlider = new ThemedSlider(true, false, false, null, null)
            {
                Margin = 10,
                WidthRequest = 200,
                HeightRequest = 200,
                BorderWidth = 2,
            };
            _releaseNotesSlider.DisposeWith(_disposables);

            _releaseNotesView = new TextView()
            {
                Editable = false,
                Justification = Justification.Left,
                CursorVisible = false,
                BorderWidth = 0,
                WrapMode = Gtk.WrapMode.Word,
            };
            _releaseNotesSlider.Add(_releaseNotesView);

            //design the layout , set the text
            _grid.Attach(_messageLabel, 0, 0, 2, 1);
            // Rows 0 to 3 each span both homogeneous columns: the message, the release-notes
            // heading, the notes area, and then the button row.
            _grid.Attach(_releaseNotesLabel, 0, 1, 2, 1);
            _grid.Attach(_releaseNotesSlider, 0, 2, 2, 1);
            _grid.Attach(hbox, 0, 3, 2, 1);

            // Row 4 holds the check box in the left column, and only when the flag is set.
            if (_tickBoxVisible)
            {
                _tickBox = new CheckButton()
                {
                    MarginLeft = 10,
                    MarginTop = 10
                };
                _grid.Attach(_tickBox, 0, 4, 1, 1);

            }

            // The grid fills the dialog's content area. The bordered_box class is applied to the
            // dialog itself, and the width is fixed at 500 pixels with resizing turned off.
            ContentArea.PackStart(_grid, true, true, 0);
            var themeProvider = new ThemeCssProvider(BorderedBoxStyle, null);

            themeProvider.ThemeWidget(this, new[] { "bordered_box" });
            themeProvider.DisposeWith(_disposables);
            WidthRequest = 500;
            Resizable = false;

            ShowAll();
        }

        /// <summary>
        /// Bind Actions 
        /// </summary>
        private void BindActions()
        {
            if (_tickBoxVisible)
            {
                _tickBox.Clicked += OnClickedTick;
                _tickBox.Localize("CommonTerms.DisplayAgainMessage")
                    .DisposeWith(_disposables);
            }
            _yesButton.Localize("CommonTerms.Yes")
                .DisposeWith(_disposables);
            _noButton.Localize("CommonTerms.No")
                .DisposeWith(_disposables);
            // The localized template receives the installed version as argument 0 and the
            // available version as argument 1. A template that referenced a higher index would
            // make string.Format throw a FormatException.
            _messageLabel.Text = string.Format(_localizer.GetString("CommonTerms.UpdateDialogWindowsAndMacMessage"),
                                   _viewModel.InstalledSoftwareVersion,
                                   _viewModel.AvailableSoftwareVersion);

            // The release notes go into the read-only text view's buffer, while the heading label
            // gets a fixed localized string.
            _releaseNotesView.Buffer.Text = _viewModel.ReleaseNotesMessage;
            _releaseNotesLabel.Text = _localizer.GetString("CommonTerms.UpdatesDialogReleaseNotes");

            _yesButton.Clicked += YesButton;
            _noButton.Clicked += NoButton;
            // The title was already set in the constructor. This call binds it to the same
            // resource key through Localize, and the returned binding is released with
            // _disposables.
            this.Localize(() => this.Title, "CommonTerms.UpdateDialogHeading")
                .DisposeWith(_disposables);
        }

        /// <summary>
        /// Handles a Click event of the No button.
        /// </summary>
        private void NoButton(object a, EventArgs b)
        {
            // The command runs before the dialog disposes itself, so the view model receives the
            // choice while the widgets still exist.
            _viewModel.CancelCommand.Execute(null);
            Dispose(true);
        }

        /// <summary>
        /// Handles a Click event of the Yes button.
        /// </summary>
        private void YesButton(object a, EventArgs b)
        {
            // Same order as NoButton, but running OkCommand.
            _viewModel.OkCommand.Execute(null);
            Dispose(true);
        }

        /// <summary>
        /// Dis playeds the again option
        /// </summary>
        private void OnClickedTick(object a, EventArgs b)
        {
            // Passes the check box's current Active state, so the command receives true when the
            // box is ticked and false when it is cleared.
            _viewModel.DontShowCommand.Execute(_tickBox.Active);
        }
        #endregion
        #region Destructor protected 

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached first, then every collected widget and binding is disposed,
            // and only after that the base dialog.
            if (disposing)
            {
                // Guarded because _tickBox is null when the check box was never created.
                if (_tickBoxVisible)
                {
                    _tickBox.Clicked -= OnClickedTick;
                }
                _yesButton.Clicked -= YesButton;
                _noButton.Clicked -= NoButton;
                _disposables.Dispose();
            }

            base.Dispose(disposing);

        }
        #endregion
        #region Styles

        /// <summary>
        /// CSS for the bordered_box class used in CreateView. The double-brace tokens stay as
        /// written in this string, which is handed as-is to ThemeCssProvider.
        /// </summary>
        private const string BorderedBoxStyle = @"
.bordered_box {
  border-width: 0px;
  border-radius: {{$noneCornerRadius}};
  background-image: none;
  background-color: {{DialogBackgroundColor}};
  font-size: {{$mediumFont}};
}";

        #endregion
    }
}
