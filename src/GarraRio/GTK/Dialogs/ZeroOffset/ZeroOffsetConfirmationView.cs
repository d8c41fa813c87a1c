/*
 * Shows a fixed-size confirmation dialog for zeroing channel offsets, with a message that includes
 * the channel name, an ok button and a cancel button. The constructor builds the controls before
 * SetupKeyControls localises them and attaches handlers. Each button only runs its view model
 * command, and the dialog hides itself once the view model's HasFinished becomes true. Buttons and
 * subscriptions go into one composite, and disposal detaches the click handlers before releasing
 * it.
 */
using GLib;
using Gtk;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.ZeroOffset;

namespace GarraRio.GTK.Dialogs.ZeroOffset
{
    /// <summary>
    /// The GTK view for <see cref="ZeroOffsetConfirmationViewModel"/>.
    /// </summary>
    public class ZeroOffsetConfirmationView : DialogView
    {
        private readonly ZeroOffsetConfirmationViewModel _viewModel;

        private FixedButton okBtn;
        private FixedButton cancelBtn;
        private Label label;

        private readonly CompositeDisposable _disposables = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="ZeroOffsetConfirmationView"/> class.
        /// </summary>
        public ZeroOffsetConfirmationView(ZeroOffsetConfirmationViewModel vm, Window parent)
        {
            _viewModel = vm;
            TransientFor = parent;

            CreateControls();
            SetupKeyControls();
        }

        /// <summary>
        /// Creates the controls.
        /// </summary>
        private void CreateControls()
        {
            // A width of 400 and a height of 110, with Resizable false, keep the dialog at a fixed
            // size.
            WidthRequest = 400;
            HeightRequest = 110;

            Resizable = false;

            okBtn = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 40,
                MarginRight = 5,
            };
            _disposables.Add(okBtn);

            cancelBtn = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 40,
                MarginLeft = 5
            };
            _disposables.Add(cancelBtn);

            label = new Label
            {
                Halign = Align.Center,
                Valign = Align.Center,
                MarginBottom = 15,
                Justify = Justification.Center,
                LineWrapMode = Pango.WrapMode.Word,
                Selectable = true
            };

            var buttons = new HBox() { Halign = Align.Center, Valign = Align.End };
            buttons.PackStart(okBtn, false, false, 0);
            buttons.PackStart(cancelBtn, false, false, 0);

            var box = new VBox(false, 0)
            {
                Halign = Align.Center,
                Valign = Align.End,
                MarginBottom = 15,
            };

            box.PackStart(label, false, false, 0);
            box.PackStart(buttons, false, false, 0);

            // PackEnd, with the box aligned to the end, keeps the message and buttons at the
            // bottom of the content area.
            ContentArea.PackEnd(box, false, false, 0);

            // The provider is disposed when CreateControls returns, after the dialog has been
            // themed.
            using var styleProvider = new ThemedCssProvider();
            styleProvider.ThemeWidget(this);

            ShowAll();
        }

        /// <summary>
        /// Setups the localisation and notification.
        /// </summary>
        private void SetupKeyControls()
        {
            // The label is bound to the resource template together with the view model's
            // ChannelName.
            _disposables.Add(label.Localize("Channel.ShortCircuitInput", _viewModel, () => _viewModel.ChannelName));

            _disposables.Add(okBtn.Localize("CommonTerms.Continue"));

            _disposables.Add(cancelBtn.Localize("CommonTerms.Cancel"));

            _disposables.Add(
                this.Localize(() => Title, "Channel.ZeroChannelOffsets")
            );

            // HasFinished turning true only hides the dialog; it does not dispose it.
            _disposables.Add(
                _viewModel.AttachMethodUp(() => _viewModel.HasFinished, value =>
                {
                    if (value)
                    {
                        Hide();
                    }
                })
            );

            okBtn.Clicked += OkBtnOnClicked;
            cancelBtn.Clicked += CancelBtnOnClicked;
        }

        #region Events

        private void CancelBtnOnClicked(object? sender, System.EventArgs e)
        {
            _viewModel.Cancel.Execute(null);
        }

        private void OkBtnOnClicked(object? sender, System.EventArgs e)
        {
            // The ok button runs Continue, and the dialog stays open until HasFinished turns true.
            _viewModel.Continue.Execute(null);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before the composite disposes the buttons they were
                // attached to.
                okBtn.Clicked -= OkBtnOnClicked;
                cancelBtn.Clicked -= CancelBtnOnClicked;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
