/*
 * Lays out a titled pre-trigger editor: a themed label over a clipped value label in a clickable
 * event box. That box is wrapped in another EventBox and placed in a PlusMinusGroup with
 * PreviousPreTrigger and NextPreTrigger. BuildLayout builds the widgets and registers the ones it
 * tracks in a shared CompositeDisposable. BindViewModel localizes the title and binds the group's
 * sensitivity to IsAvailable. Releasing the primary button on the value opens the calculator
 * popup, and Dispose detaches that handler before releasing the composite.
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
    public class TriggerPreTriggerView : VBox
    {
        #region Public constructors
        /// <summary>
        /// viewModel is assigned first because BuildLayout reads it, and BindViewModel needs the
        /// title label and group that BuildLayout creates. Invalidate runs only after both bindings
        /// exist.
        /// </summary>
        public TriggerPreTriggerView(TriggerPreTriggerViewModel vm, int widthRequest)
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
                // Removing the handler first leaves the event box with no reference to this view
                // while its widgets are disposed.
                eventBox.ButtonReleaseEvent -= OnValueButtonReleased;
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected methods

        #region Private methods

        private void BuildLayout()
        {
            Valign = Align.Center;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = false;
            titleLabel = new Label
            {
                Halign = Align.Start,
                MarginBottom = 5,
                HeightRequest = 15
            };
            PackStart(titleLabel, true, true, 0);
            // The calculator reads PreTrigger and Range through the two lambdas, and 3 is passed
            // as the last argument.
            calculatorEntry = new CalculatorEntry<TriggerPreTriggerViewModel>(viewModel, a => a.PreTrigger, a => a.Range, PositionType.Bottom, 3);
            disposables.Add(calculatorEntry);
            // ret is given the view width minus two ButtonWidth values, matching the button width
            // passed to the group.
            var ret = GtkHelpers.CreateClipRightLabel(calculatorEntry, WidthRequest - 2 * Definitions.UpDownGroupDimensions.ButtonWidth);
            disposables.Add(ret);
            eventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            eventBox.Add(ret);
            eventBox.ButtonReleaseEvent += OnValueButtonReleased;
            // The inner box carries the click handler, and the outer EventBox is what the group
            // receives.
            plusMinusGroup = new PlusMinusGroup(new EventBox
            {
                Child = eventBox,
                Valign = Align.Fill
            }, viewModel.PreviousPreTrigger, viewModel.NextPreTrigger, Definitions.UpDownGroupDimensions.ButtonWidth, Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = true
            };
            disposables.Add(plusMinusGroup);
            ThemedCssProvider themedCssProvider = new ThemedCssProvider();
            disposables.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(titleLabel);
            // The style class goes on the calculator entry, not on ret or the title.
            calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");
            PackStart(plusMinusGroup, true, true, 0);
        }

        private void BindViewModel()
        {
            disposables.Add(titleLabel.Localize("Triggers.PreTrigger"));
            // Only the group's sensitivity follows IsAvailable, and the title label is left out of
            // this binding.
            disposables.Add(plusMinusGroup.AttachPropertyUp(viewModel, () => plusMinusGroup.Sensitive, () => viewModel.IsAvailable));
        }

        private void OnValueButtonReleased(object sender, ButtonReleaseEventArgs e)
        {
            // Button 1 is the primary button, and releases of other buttons do nothing.
            if (e.Event.Button == 1)
            {
                calculatorEntry.ShowPopup();
            }
        }

        #endregion Private methods

        #region Private fields

        private readonly TriggerPreTriggerViewModel viewModel;
        private CalculatorEntry<TriggerPreTriggerViewModel> calculatorEntry;
        private Label titleLabel;
        private PlusMinusGroup plusMinusGroup;
        private EventBox eventBox;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        #endregion Private fields
    }
}
