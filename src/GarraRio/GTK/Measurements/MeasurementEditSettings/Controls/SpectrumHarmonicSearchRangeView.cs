/*
 * Shows a localized header above a plus/minus control whose centre is a button wrapping a
 * calculator entry bound to the view model's CurrentValue and Range. Releasing that button opens
 * the calculator popup, while the group's two sides receive the view model's Decrease and Increase
 * methods. The localization subscription, the entry and the handler detachment are collected in
 * one CompositeDisposable released on Dispose. Invalidate is called only after every widget and
 * binding exists.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Measurements.MeasurementEditSettings.Controls
{
    public class SpectrumHarmonicSearchRangeView : Grid
    {
        private readonly SpectrumHarmonicSearchRangeViewModel vm;
        private PlusMinusGroup plusMinusGroup;
        /// <summary>
        /// Stored as a field because the button release handler needs it to open the popup.
        /// </summary>
        private CalculatorEntry<SpectrumHarmonicSearchRangeViewModel> calculatorEntry;
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        public SpectrumHarmonicSearchRangeView(SpectrumHarmonicSearchRangeViewModel viewModel)
        {
            vm = viewModel;
            Initializes();
            vm.Invalidate();
        }

        private void Initializes()
        {
            RowHomogeneous = false;
            // The header spans three columns and the group spans one, so with homogeneous columns
            // the group gets a third of the grid's width.
            ColumnHomogeneous = true;
            Halign = Align.Fill;
            Hexpand = true;

            var headerLabel = new Label { HeightRequest = 15, Halign = Align.Fill, Xalign = 0, MarginBottom = 5 };
            disposable.Add(headerLabel.Localize("Measurements.HarmonicSearchRange"));

            plusMinusGroup = GetPlusMinusGroup();

            Attach(headerLabel, 0, 0, 3, 1);
            Attach(plusMinusGroup, 0, 1, 1, 1);

            // The provider is disposed as soon as the header is styled.
            using (var themedCssProvider = new ThemedCssProvider())
            {
                themedCssProvider.ThemeWidget(headerLabel);
            }
        }

        private PlusMinusGroup GetPlusMinusGroup()
        {
            calculatorEntry = new CalculatorEntry<SpectrumHarmonicSearchRangeViewModel>(
                vm,
                viewModel => viewModel.CurrentValue,
                viewModel => viewModel.Range,
                PositionType.Bottom,
                0);

            disposable.Add(calculatorEntry);

            var entryButton = new Button(calculatorEntry) { Halign = Align.Fill, Valign = Align.Fill, Hexpand = false, Vexpand = false };

            entryButton.ButtonReleaseEvent +=EntryButtonOnButtonReleaseEvent;
            // Registers the unsubscription so that disposing the view removes the release handler
            // from the button.
            disposable.Add(Disposable.Create(()=>entryButton.ButtonReleaseEvent-= EntryButtonOnButtonReleaseEvent));

            return new PlusMinusGroup(entryButton, vm.Decrease, vm.Increase, 20, 11, false, true) { Halign = Align.Fill, HeightRequest = 22 };
        }

        private void EntryButtonOnButtonReleaseEvent(object sender, EventArgs e)
        {
            calculatorEntry.ShowPopup();
        }

        /// <summary>
        /// Releases everything collected in the disposable only on explicit disposal, then hands
        /// over to the GTK base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposable?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
