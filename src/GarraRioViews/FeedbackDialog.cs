/*
 * Shows a feedback prompt whose title and message come from localizer lookups of
 * FeedbackDialogViewModel keys, with Yes and No buttons and a "don't show again" checkbox.
 * CreateLayout builds the widgets and themes them with the embedded CSS. AttachEvents then
 * localizes the button and label text and hooks each handler, pairing it with a Disposable that
 * unhooks it, so disposing the base Disposables detaches them. Yes and No run the matching view
 * model command and then dispose the dialog. The checkbox state is written to DoNotShowAgain on
 * click.
 */
using System;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Feedback;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using Window = Gtk.Window;

namespace GarraRioViews
{
    internal sealed class FeedbackDialog : DialogView
    {
        private readonly FeedbackDialogViewModel _viewModel;
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private EventBox _labelEventBox;
        private Label _messageLabel;
        private Label _dontShowLabel;
        private FixedButton _noButton;
        private FixedButton _yesButton;
        private CheckButton _dontShowCheckBox;
        /// <summary>
        /// Style sheet given to ThemeCssProvider in CreateLayout. The classes bordered_box, message
        /// and tick_box are the ones applied there, and tick_box:checked recolours the box while
        /// the checkbox is active.
        /// </summary>
        private const string Css = @"
@define-color text_color {{ContextHelpPopupTextColor}};
@define-color box_empty_color {{SeparatorColor}};
@define-color box_checked_color {{UpDownButtonNormalBackgroundColor}};

.bordered_box {
  border-width: 0px;
  border-radius: {{$noneCornerRadius}};
  background-image: none;
  background-color: {{DialogBackgroundColor}};
  font-size: {{$mediumFont}};
}

.message {
  color: @text_color;
}

.tick_box {
    background-color: @box_empty_color;
    border-radius: 4px;
}

.tick_box:checked {
    background-color: @box_checked_color;
}
";

        /// <summary>
        /// CreateLayout must run before AttachEvents, which uses the widgets it creates.
        /// </summary>
        public FeedbackDialog(FeedbackDialogViewModel viewModel, Window parent)
        {
            _viewModel = viewModel;
            TransientFor = parent;
            Title = localizer.GetString(_viewModel.DialogHeader);
            CreateLayout();
            AttachEvents();
        }

        private void CreateLayout()
        {
            HBox messageBox = new HBox()
            {
                Valign = Align.Center
            };
            HBox buttonBox = new HBox()
            {
                Halign = Align.Center,
                Valign = Align.Center
            };
            VBox mainBox = new VBox
            {
                Homogeneous = false,
                Valign = Align.End
            };
            _messageLabel = new Label
            {
                Halign = Align.Center,
                Valign = Align.Center,
                MarginRight = 10,
                MarginLeft = 10,
                MarginBottom = 10,
                Justify = Justification.Center,
                Text = localizer.GetString(_viewModel.Message),
                MaxWidthChars = 50,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true
            };
            Disposables.Add(_messageLabel);
            _noButton = new FixedButton (true, true)
            {
                MarginLeft = 5,
                HeightRequest = 40,
                WidthRequest = 80,
                Halign = Align.Center
            };
            Disposables.Add(_noButton);
            _yesButton = new FixedButton(true, true)
            {
                MarginRight = 5,
                HeightRequest = 40,
                WidthRequest = 80,
                Halign = Align.Center
            };
            Disposables.Add(_yesButton);
            Grid checkGrid = new Grid
            {
                ColumnSpacing = 0
            };
            _dontShowCheckBox = new CheckButton
            {
                Active = _viewModel.DoNotShowAgain,
                Halign = Align.Start,
                Valign = Align.End,
                MarginTop = 10,
                MarginBottom = 5,
                MarginLeft = 10
            };
            _dontShowLabel = new Label
            {
                MaxWidthChars = 30,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = false,
                MarginLeft = 10
            };
            Disposables.Add(_dontShowLabel);
            // The label sits in an EventBox so that it can receive button presses, which
            // OnLabelPressed turns into checkbox toggles. HeightRequest copies whatever request
            // the checkbox has at this point, and none was set on it here.
            _labelEventBox = new EventBox
            {
                Halign = Align.Start,
                Valign = Align.Center,
                MarginTop = 10,
                MarginBottom = 5,
                HeightRequest = _dontShowCheckBox.HeightRequest
            };
            Disposables.Add(_labelEventBox);
            _labelEventBox.Add(_dontShowLabel);
            // Grid column 0 holds the checkbox and column 1 its label.
            checkGrid.Attach(_labelEventBox, 1, 0, 1, 1);
            checkGrid.Attach(_dontShowCheckBox, 0, 0, 1, 1);
            messageBox.PackStart(_messageLabel, true, true, 5);
            buttonBox.PackStart(_yesButton, false, false, 5);
            buttonBox.PackStart(_noButton, false, false, 5);
            mainBox.PackStart(messageBox, true, true, 5);
            // PackEnd places the first widget packed nearest the bottom, so the checkbox row sits
            // below the buttons.
            mainBox.PackEnd(checkGrid, false, false, 0);
            mainBox.PackEnd(buttonBox, false, false, 0);
            ContentArea.PackStart(mainBox, true, true, 5);

            Resizable = false;
            ThemeCssProvider themedCssProviderDialog = new ThemeCssProvider(Css, null);
            themedCssProviderDialog.ThemeWidget(this, new[] { "bordered_box" }, false);
            themedCssProviderDialog.ThemeWidget(_dontShowCheckBox, new[] { "tick_box" }, false);
            themedCssProviderDialog.ThemeWidget(_messageLabel, new[] { "message" }, false);
            themedCssProviderDialog.ThemeWidget(_dontShowLabel, new[] { "message" }, false);
            Disposables.Add(themedCssProviderDialog);
            ShowAll();
        }

        private void AttachEvents()
        {
            Disposables.Add(_yesButton.Localize("CommonTerms.Yes"));
            Disposables.Add(_noButton.Localize("CommonTerms.No"));
            Disposables.Add(_dontShowLabel.Localize("CommonTerms.DisplayAgainMessage"));
            // Each handler is added together with a Disposable that removes it again when
            // Disposables is disposed.
            _dontShowCheckBox.Clicked += OnCheckBoxClicked;
            Disposables.Add(Disposable.Create(DetachCheckBox));
            _labelEventBox.ButtonPressEvent += OnLabelPressed;
            Disposables.Add(Disposable.Create(DetachLabel));
            _yesButton.Clicked += OnYesClick;
            Disposables.Add(Disposable.Create(DetachYesButton));
            _noButton.Clicked += OnNoClick;
            Disposables.Add(Disposable.Create(DetachNoButton));
        }

        private void OnNoClick(object sender, EventArgs e)
        {
            // The command runs before the dialog is disposed.
            _viewModel.NoCommand.Execute(null);
            Dispose(true);
        }

        private void OnYesClick(object sender, EventArgs e)
        {
            _viewModel.YesCommand.Execute(null);
            Dispose(true);
        }

        private void OnCheckBoxClicked(object sender, EventArgs e)
        {
            _viewModel.DoNotShowAgain = _dontShowCheckBox.Active;
        }

        private void OnLabelPressed(object sender, EventArgs e)
        {
            // Setting Active on a GTK toggle button emits clicked when the state changes, so
            // OnCheckBoxClicked also writes this change to the view model.
            _dontShowCheckBox.Active = !_dontShowCheckBox.Active;
        }

        /// <summary>
        /// Base disposal, and with it the Disposables list, runs only when disposing is true, not
        /// on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            base.Dispose(disposing);
        }

        private void DetachCheckBox()
        {
            _dontShowCheckBox.Clicked -= OnCheckBoxClicked;
        }

        private void DetachLabel()
        {
            _labelEventBox.ButtonPressEvent -= OnLabelPressed;
        }

        private void DetachYesButton()
        {
            _yesButton.Clicked -= OnYesClick;
        }

        private void DetachNoButton()
        {
            _noButton.Clicked -= OnNoClick;
        }
    }
}
