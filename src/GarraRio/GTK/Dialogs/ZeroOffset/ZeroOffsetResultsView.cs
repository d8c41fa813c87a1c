/*
 * Shows a fixed-size zero-offset results dialog whose message is either an overrange warning built
 * from the view model's range or a fixed localised failure text, chosen once from
 * IsOverrangeWarning. The retry button runs the Continue command and the cancel button runs
 * Cancel, and the dialog hides itself when HasFinished becomes true. Subscriptions and buttons are
 * kept in one composite, and disposal detaches the click handlers before releasing it.
 */
using Velbebex.ViewModels.Dialogs.ZeroOffset;

using GLib;
using Gtk;

using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;
using System;
using Velbebex.MVVM.IoC;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Dialogs.ZeroOffset
{
    /// <summary>
    /// The GTK view for <see cref="ZeroOffsetResultsViewModel"/>.
    /// </summary>
    public class ZeroOffsetResultsView : DialogView
    {
        private readonly ZeroOffsetResultsViewModel _viewModel;

        private FixedButton retryBtn;
        private FixedButton cancelBtn;
        private Label failureVoltageLabel;
        private readonly CompositeDisposable _disposables = new();
        /// <summary>
        /// Used by OverangedObserver to translate both the range and the overrange message
        /// template.
        /// </summary>
        private Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// Initializes a new instance of the <see cref="ZeroOffsetResultsView"/> class.
        /// </summary>
        public ZeroOffsetResultsView(ZeroOffsetResultsViewModel vm, Window parent)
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
            WidthRequest = 400;
            // Together with Resizable false, this fixes the dialog at 400 by 110.
            HeightRequest =110;

            Resizable = false;

            retryBtn = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 40,
                MarginRight = 5,
            };
            _disposables.Add(retryBtn);

            cancelBtn = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 40,
                MarginLeft = 5
            };
            _disposables.Add(cancelBtn);

            failureVoltageLabel = new Label
            {
                Halign = Align.Center,
                Valign = Align.Center,
                MarginBottom = 15,
                Justify = Justification.Center,
                LineWrapMode = Pango.WrapMode.Word,
                Selectable = true
            };

            var buttons = new HBox() { Halign = Align.Center, Valign = Align.End };
            buttons.PackStart(retryBtn, false, false, 0);
            buttons.PackStart(cancelBtn, false, false, 0);

            var box = new VBox(false, 0)
            {
                Halign = Align.Center,
                Valign = Align.End,
                MarginBottom = 15,
            };

            box.PackStart(failureVoltageLabel, false, false, 0);
            box.PackStart(buttons, false, false, 0);

            ContentArea.PackEnd(box, false, false, 0);

            using var styleProvider = new ThemedCssProvider();
            styleProvider.ThemeWidget(this);

            ShowAll();
        }

        /// <summary>
        /// Setups the localisation and notification.
        /// </summary>
        private void SetupKeyControls()
        {
            // IsOverrangeWarning is read only here, so the kind of message is fixed for the life
            // of the view.
            if (_viewModel.IsOverrangeWarning)
            {
                // This subscription is added to _disposables, so it is released when the
                // view is disposed.
                _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.OverrangedRange, OverangedObserver));
                // Called directly with the current range so the label is filled at setup as well
                // as on later changes.
                OverangedObserver(_viewModel.OverrangedRange);
            }
            else // default failure message
            {
                // Without an overrange warning, the label shows a fixed failure text and ignores
                // OverrangedRange.
                _disposables.Add(failureVoltageLabel.Localize("Legacy.ZeroOffsetDialogTextFailure", false));
            }
          
            _disposables.Add(retryBtn.Localize("Legacy.DialogCommands.Retry"));

            _disposables.Add(cancelBtn.Localize("CommonTerms.Cancel"));

            _disposables.Add(
                this.Localize(() => Title, "Channel.ZeroChannelOffsets")
            );
            _disposables.Add(
                _viewModel.AttachMethodUp(() => _viewModel.HasFinished, value =>
                {
                    if (value)
                    {
                        Hide();
                    }
                }));

            retryBtn.Clicked += RetryBtnOnClicked;
            cancelBtn.Clicked += CancelBtnOnClicked;
        }

        void OverangedObserver(Range<EngineeringNumber> range)
        {
            // A range that yields no resource string falls back to the CommonTerms.Empty key.
            var bindableString =
                range.ToResourceString(roundSize:EngineeringNumber.RoundSize.Milli) ?? "CommonTerms.Empty";
            // A null translation becomes an empty string, and a missing template becomes "{0}", so
            // the label then shows the translated range alone.
            string localized = _localizer.GetString(bindableString) ?? string.Empty;
            string message = _localizer.GetString("Channel.ZeroOffsetOverrange") ?? "{0}";
            // The localised range text replaces the template's {0} placeholder, for example giving
            // a sentence that ends in the formatted range.
            failureVoltageLabel.Text = string.Format(message, localized);
        }

        #region Events

        private void CancelBtnOnClicked(object? sender, EventArgs e)
        {
            _viewModel.Cancel.Execute(null);
        }

        private void RetryBtnOnClicked(object? sender, EventArgs e)
        {
            // The retry button runs the view model's Continue command, the same command the
            // confirmation dialog's ok button uses.
            _viewModel.Continue.Execute(null);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Click handlers are detached before the composite disposes the buttons they were
                // attached to.
                retryBtn.Clicked -= RetryBtnOnClicked;
                cancelBtn.Clicked -= CancelBtnOnClicked;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
