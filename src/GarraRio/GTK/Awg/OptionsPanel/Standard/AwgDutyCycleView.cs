/*
 * Shows the duty cycle as a labelled entry with plus and minus buttons around it. The entry is
 * bound to the view model's DutyCycle value and Range, and the buttons call its Previous and Next.
 * Releasing the left mouse button over the entry area opens the calculator popup. The label text
 * is localised, and the whole view is only sensitive while the view model reports Available. The
 * constructor creates the widgets, then the bindings, then invalidates the view model.
 */
using System;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.Awg.OptionsPanel.Standard;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Awg.OptionsPanel.Standard
{
    public class AwgDutyCycleView : Grid
    {
        private const string LabelString = "SigGen.AwgDutyCycleLabel";
        private readonly AwgDutyCycleViewModel viewModel;
        private PlusMinusGroup? plusMinusGroup;
        private CalculatorEntry<AwgDutyCycleViewModel>? calculatorEntry;
        private Label? label;
        private EventBox? calculatorEventBox;
        /// <summary>
        /// Owns the entry, the plus/minus group, the CSS provider and both binding subscriptions.
        /// </summary>
        private readonly CompositeDisposable d = new();

        public AwgDutyCycleView(AwgDutyCycleViewModel vm)
        {
            viewModel = vm;
            InitComponents();
            ConfigureBindings();
            vm.Invalidate();
        }

        private void InitComponents()
        {
            label = new Label()
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };

            // Reads and writes DutyCycle and takes its limits from Range.
            calculatorEntry = new CalculatorEntry<AwgDutyCycleViewModel>(
                viewModel, vm => vm.DutyCycle, vm => vm.Range,
                PositionType.Bottom, 3, false, null, CalculatorCommitModel.CommitOnce);

            d.Add(calculatorEntry);

            calculatorEventBox = new EventBox()
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            // The event box wraps the entry so that button releases over it can be caught.
            calculatorEventBox.Add(calculatorEntry);
            calculatorEventBox.ButtonReleaseEvent += HandleCalculatorEvent;

            // Wraps the event box, so the entry sits between the buttons that step the value via
            // Previous and Next.
            plusMinusGroup = new PlusMinusGroup(calculatorEventBox, viewModel.Previous, viewModel.Next,
                UpDownGroupDimensions.ButtonWidth, 11, largeRadius: false, true)
            {
                HeightRequest = 22,
                Halign = Align.Start,
                WidthRequest = 87
            };


            d.Add(plusMinusGroup);

            var provider = new ThemedCssProvider();
            d.Add(provider);
            provider.ThemeWidget(label);
            calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");

            // The label takes row 0 across three columns, and the control group takes row 1 across
            // two.
            Attach(label, 0, 0, 3, 1);
            Attach(plusMinusGroup, 0, 1, 2, 1);
        }

        private void ConfigureBindings()
        {
            // label is only set in InitComponents, so this method must run after it.
            d.Add(label!.Localize(LabelString));
            // Keeps Sensitive equal to viewModel.Available.
            d.Add(this.AttachPropertyUp(viewModel, () => Sensitive, () => viewModel.Available));
        }

        private void HandleCalculatorEvent(object o, ButtonReleaseEventArgs args)
        {
            // Only button 1, the primary button, opens the popup; other buttons are ignored.
            if (args.Event.Button == 1)
            {
                calculatorEntry!.ShowPopup();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is unhooked before d disposes the widgets. The event box is never
                // null here, because the constructor always runs InitComponents.
                calculatorEventBox!.ButtonReleaseEvent -= HandleCalculatorEvent;
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
