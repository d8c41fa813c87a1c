/*
 * Builds a non-resizable modal yes/no question dialog. It shows a question icon, a wrapped message
 * up to 50 characters wide, and Yes/No buttons. When the view model's DisplayAgain is set, it also
 * shows a check box whose state is copied into DisplayAgainAnswer on each click. Yes and No run
 * the matching command and then dispose the dialog, and the first response of any kind runs Cancel
 * once before the base handling. The handlers are unhooked before the shared CompositeDisposable
 * releases the bindings and buttons.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Linq.Expressions;

using Gtk;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.GTK;

using Velbebex.Helpers.Messaging;
using Velbebex.Common.Types.Messaging;
using MessageType = Velbebex.Common.Types.Messaging.MessageType;
using Velbebex.ViewModels.Dialogs;

using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews
{
    internal sealed class ConfirmationDialog : GarraRio.GTK.DialogService.DialogView
    {
        private readonly ConfirmationViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new();
        private static readonly Localizer _converter = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private Gtk.Label _messageLabel;
        private Gtk.Image _image;
        private FixedButton _yesButton;
        private FixedButton _noButton;
        /// <summary>
        /// The check box is created and subscribed even when DisplayAgain is false and it is never
        /// packed; Dispose unhooks it in both cases.
        /// </summary>
        private Gtk.CheckButton _checkButton;
        private bool _canceled;

        public ConfirmationDialog(ConfirmationViewModel viewModel, Gtk.Window parent)
        {
            _viewModel = viewModel;
            _canceled = false;

            TransientFor = parent;
            Title = _converter.GetString(_viewModel.DialogHeader);

            InitializeComponent();
            InitializeControls();
        }

        /// <summary>
        /// With DisplayAgain set, the check box is packed at the end before the button row, so it
        /// ends up below the Yes/No buttons.
        /// </summary>
        private void InitializeComponent()
        {
            var topBox = new HBox() { Valign = Align.Center };
            var bottomBox = new HBox { Halign = Align.Center, Valign = Align.Center };
            var messageBox = new VBox(false, 0) { Valign = Align.End };

            _messageLabel = new Label
            {
                Halign = Align.Center,
                Valign = Align.Center,
                Justify = Justification.Center,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true,
                MaxWidthChars = 50,
                Selectable = true
            };

            _image = new Image();

            _yesButton = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30,
                MarginRight = 5
            };

            _disposables.Add(_yesButton);

            _noButton = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30,
                MarginLeft = 5
            };

            _disposables.Add(_noButton);

            _checkButton = new CheckButton();
            
            topBox.PackStart(_image, false, false, 5);
            topBox.PackEnd(_messageLabel, true, true, 5);

            bottomBox.PackStart(_yesButton, false, false, 5);
            bottomBox.PackStart(_noButton, false, false, 5);

            messageBox.PackStart(topBox, true, true, 5);
            
            if(_viewModel.DisplayAgain)
            {
                messageBox.PackEnd(_checkButton, false, false, 5);
            }
            messageBox.PackEnd(bottomBox, false, false, 5);
            
            // add message box to dialog content area
            ContentArea.PackStart(messageBox, true, true, 5);
            
            Resizable = false;

            // bind dialog and controls to colour theme
            using (var widgetCssProvider = new ThemedCssProvider())
            {
                widgetCssProvider.ThemeWidgetTree(this);
            }

            // show all child controls
            ShowAll();
        }

        private void InitializeControls()
        {
            // bind controls to localized messages
            _disposables.Add(_messageLabel.Localize(_viewModel.Message));

            _disposables.Add(_yesButton.Localize("CommonTerms.Yes"));
            _disposables.Add(_noButton.Localize("CommonTerms.No"));

            _disposables.Add(_checkButton.Localize("CommonTerms.DisplayAgainMessage"));

            // The icon is the Question image at 40 by 40, matching the channel setup dialog.
            _disposables.Add(_image.Localize(ModalMessageLocalisations.ToImageResourceString(MessageType.Question),40, 40));

            _checkButton.Clicked += OnCheckButtonClicked;
            _yesButton.Clicked += OnYesButtonClicked;
            _noButton.Clicked += OnNoButtonClicked;

            // bind dialog title to localized message
            _disposables.Add(this.Localize(() => Title, _viewModel.DialogHeader));
        }

        private void OnNoButtonClicked(object sender, EventArgs e)
        {
            _viewModel.No.Execute(null);
            Dispose();
        }

        private void OnYesButtonClicked(object sender, EventArgs e)
        {
            _viewModel.Yes.Execute(null);
            Dispose();
        }

        private void OnCheckButtonClicked(object sender, EventArgs e)
        {
            // Active is read after the click has toggled it, so the model receives the new checked
            // state.
            _viewModel.DisplayAgainAnswer = _checkButton.Active;
        }

        protected override void OnResponse(ResponseType response_id)
        {
            // The flag limits Cancel to the first response of any kind, whatever its id.
            if (!_canceled)
            {
                _canceled = true;
                _viewModel.Cancel.Execute(null);
            }

            base.OnResponse(response_id);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _checkButton.Clicked -= OnCheckButtonClicked;
                _yesButton.Clicked -= OnYesButtonClicked;
                _noButton.Clicked -= OnNoButtonClicked;

                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
