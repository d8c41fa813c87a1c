/*
 * Lays out a titled hysteresis editor: a themed label above a clipped value label in a clickable
 * event box, which sits in a PlusMinusGroup with PreviousHysteresis and NextHysteresis.
 * BuildLayout builds and packs the widgets. BindViewModel localizes the title and binds only the
 * group's sensitivity to IsAvailable. Releasing the primary button on the value opens the
 * calculator popup. Items registered in the shared composite are released in Dispose, after the
 * click handler is removed.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using Definitions = GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Triggers.Properties
{
    public class TriggerHysteresisView : VBox
    {
        #region Public constructors

        /// <summary>
        /// BindViewModel reads titleLabel and plusMinusGroup, which exist only after BuildLayout
        /// has run. Invalidate runs last, once both bindings are attached.
        /// </summary>
        public TriggerHysteresisView(TriggerHysteresisViewModel vm, int widthRequest)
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
                // Removing the handler first leaves the event box with no reference to this view's
                // handler while the composite is released.
                eventBox.ButtonReleaseEvent -= OnValueButtonReleased;
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected methods

        #region Private methods

        private void BuildLayout()
        {
            // The box centers vertically without expanding, fills its allotted width and claims no
            // extra horizontal space.
            Valign = Align.Center;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = false;
            MarginTop = 15;
            titleLabel = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };
            PackStart(titleLabel, true, true, 0);
            // This overload takes a plain 3 as its last argument instead of the two formatter
            // objects used by the holdoff value view.
            calculatorEntry = new CalculatorEntry<TriggerHysteresisViewModel>(viewModel, a => a.Hysteresis, a => a.Range, PositionType.Bottom, 3);
            // The width left for the value is the view width less two ButtonWidth values, matching
            // the button width passed to the group.
            var database = GtkHelpers.CreateClipRightLabel(calculatorEntry, WidthRequest - 2 * Definitions.UpDownGroupDimensions.ButtonWidth);
            disposables.Add(calculatorEntry);
            eventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            eventBox.Add(database);
            eventBox.ButtonReleaseEvent += OnValueButtonReleased;
            // Here the clickable event box goes to the group directly rather than being wrapped in
            // another EventBox.
            plusMinusGroup = new PlusMinusGroup(eventBox, viewModel.PreviousHysteresis, viewModel.NextHysteresis, Definitions.UpDownGroupDimensions.ButtonWidth, Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = true
            };
            disposables.Add(plusMinusGroup);
            // The provider is kept in the composite so its lifetime ends with this view.
            ThemedCssProvider themedCssProvider = new ThemedCssProvider();
            disposables.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(titleLabel);
            calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");
            PackStart(plusMinusGroup, true, true, 0);
        }

        private void BindViewModel()
        {
            disposables.Add(titleLabel.Localize("Triggers.Hysteresis"));
            // Sensitivity is bound on the group rather than the whole box, so this binding never
            // touches the title label.
            disposables.Add(plusMinusGroup.AttachPropertyUp(viewModel, () => plusMinusGroup.Sensitive, () => viewModel.IsAvailable));
        }

        private void OnValueButtonReleased(object sender, ButtonReleaseEventArgs e)
        {
            // Only the primary button, numbered 1, opens the popup.
            if (e.Event.Button == 1)
            {
                calculatorEntry.ShowPopup();
            }
        }

        #endregion Private methods

        #region Private fields

        private readonly TriggerHysteresisViewModel viewModel;
        private PlusMinusGroup plusMinusGroup;
        private CalculatorEntry<TriggerHysteresisViewModel> calculatorEntry;
        private Label titleLabel;
        private EventBox eventBox;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        #endregion Private fields
    }
}
