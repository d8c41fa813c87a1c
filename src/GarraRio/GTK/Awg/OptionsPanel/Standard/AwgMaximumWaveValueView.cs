/*
 * Shows the maximum wave value as a labelled numeric entry with plus and minus buttons on each
 * side. The entry reads and writes MaximumWaveValue within Range, and the buttons call Previous
 * and Next on the view model. A left-button release over the entry opens its calculator popup. The
 * label is localised, and the view's sensitivity follows Available. The widgets must exist before
 * ConfigureBindings runs, and the view model is invalidated last.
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
    public class AwgMaximumWaveValueView : Grid
    {
        private const string LabelString = "SigGen.AwgMaximumWaveValueLabel";
        private readonly AwgMaximumWaveValueViewModel viewModel;
        private PlusMinusGroup? plusMinusGroup;
        private CalculatorEntry<AwgMaximumWaveValueViewModel>? calculatorEntry;
        private Label? label;
        private EventBox? calculatorEventBox;
        /// <summary>
        /// Holds the entry, the button group, the CSS provider, the label localisation and the
        /// sensitivity binding, so one Dispose releases them all.
        /// </summary>
        private readonly CompositeDisposable d = new();

        public AwgMaximumWaveValueView(AwgMaximumWaveValueViewModel vm)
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

            // Binds the entry to MaximumWaveValue, with the allowed values taken from Range.
            calculatorEntry = new CalculatorEntry<AwgMaximumWaveValueViewModel>(
                viewModel, vm => vm.MaximumWaveValue, vm => vm.Range,
                PositionType.Bottom, 3, false, null, CalculatorCommitModel.CommitOnce);

            d.Add(calculatorEntry);

            calculatorEventBox = new EventBox()
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            // The entry goes inside an event box so that a release handler can be attached over
            // it.
            calculatorEventBox.Add(calculatorEntry);
            calculatorEventBox.ButtonReleaseEvent += HandleCalculatorEvent;

            // The button group wraps the event box, and its minus and plus buttons step the value
            // via Previous and Next.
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

            // Row 0 is the label, spanning three columns. Row 1 is the entry with its buttons,
            // spanning two.
            Attach(label, 0, 0, 3, 1);
            Attach(plusMinusGroup, 0, 1, 2, 1);
        }

        private void ConfigureBindings()
        {
            // Uses label with the null-forgiving operator, which holds only because InitComponents
            // has already run.
            d.Add(label!.Localize(LabelString));
            // The view is disabled whenever viewModel.Available is false.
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
                // Removes the release handler before d disposes the entry and its container.
                calculatorEventBox!.ButtonReleaseEvent -= HandleCalculatorEvent;
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
