/*
 * Shows an editable holdoff value as a clipped label inside a clickable event box, placed in a
 * PlusMinusGroup together with the view model's PreviousHoldoff and NextHoldoff. BuildLayout
 * creates the widgets and adds each one it tracks to a shared CompositeDisposable. BindViewModel
 * ties the view's sensitivity to IsEnabled. Releasing the primary button on the value opens the
 * calculator popup. Dispose detaches the click handler and then releases everything the composite
 * holds.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using Definitions = GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Triggers.Properties
{
    public class TriggerHoldoffValueView : VBox
    {
        #region Public constructors

        /// <summary>
        /// The order matters: viewModel must be set before BuildLayout reads it, BuildLayout must
        /// run before BindViewModel, and Invalidate comes last, once the binding exists.
        /// </summary>
        public TriggerHoldoffValueView(TriggerHoldoffValueViewModel vm, int widthRequest)
            : base(false, 0)
        {
            WidthRequest = widthRequest;
            viewModel = vm;
            BuildLayout();
            BindViewModel();
            viewModel.Invalidate();
        }

        #endregion Public constructors

        #region Protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is unhooked before the composite disposes the event box, so the box
                // no longer refers to this view's handler.
                eventBox.ButtonReleaseEvent -= OnValueButtonReleased;
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected methods

        #region Private methods

        private void BuildLayout()
        {
            // The decimal-place formatter is given 3 and the significant-figure formatter 4, both
            // through constant lambdas, and both receive the same localized string.
            calculatorEntry = new CalculatorEntry<TriggerHoldoffValueViewModel>(viewModel, a => a.HoldoffValue, a => a.Range, NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 3, localizer.GetString("CommonTerms.--.--")), NumberFormatSignificantFigures.CreateSignificantFigures(() => 4, localizer.GetString("CommonTerms.--.--")), PositionType.Bottom, false);
            calculatorEntry.RoundOnClose = false;
            disposables.Add(calculatorEntry);
            // The label's width is the view's width minus two ButtonWidth values, the same button
            // width that PlusMinusGroup is given below.
            var database = GtkHelpers.CreateClipRightLabel(calculatorEntry, WidthRequest - 2 * Definitions.UpDownGroupDimensions.ButtonWidth);
            disposables.Add(database);
            eventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            disposables.Add(eventBox);
            eventBox.Add(database);
            eventBox.ButtonReleaseEvent += OnValueButtonReleased;
            // The clickable event box is wrapped in a second EventBox, and that outer box is what
            // the group receives.
            plusMinusGroup = new PlusMinusGroup(new EventBox
            {
                Child = eventBox,
                Valign = Align.Fill
            }, viewModel.PreviousHoldoff, viewModel.NextHoldoff, Definitions.UpDownGroupDimensions.ButtonWidth, Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = true
            };
            disposables.Add(plusMinusGroup);
            calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");
            PackStart(plusMinusGroup, true, true, 0);
        }

        private void BindViewModel()
        {
            // The handle returned for the IsEnabled binding goes into the composite, so Dispose
            // releases it along with the widgets.
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsEnabled, SetSensitive));
        }

        private void SetSensitive(bool sensitive)
        {
            Sensitive = sensitive;
        }

        private void OnValueButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            // GDK numbers the primary button 1, so releases of any other button are ignored.
            if (args.Event.Button == 1)
            {
                calculatorEntry.ShowPopup();
            }
        }

        #endregion Private methods

        #region Private fields

        private readonly TriggerHoldoffValueViewModel viewModel;
        private PlusMinusGroup plusMinusGroup;
        private CalculatorEntry<TriggerHoldoffValueViewModel> calculatorEntry;
        private EventBox eventBox;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Field initializers run before the constructor body, so the localizer is already resolved
        /// when BuildLayout uses it.
        /// </summary>
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();

        #endregion Private fields
    }
}
