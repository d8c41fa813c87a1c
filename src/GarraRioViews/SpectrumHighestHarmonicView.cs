/*
 * Builds the editor for the highest harmonic: a localized header above a plus/minus group whose
 * central button wraps a calculator entry over the view model's CurrentValue and Range. Unlike the
 * entries built from a plain count, this entry gets two explicit number formatters that share one
 * localized placeholder string. Releasing the button opens the calculator popup, and the group's
 * sides call the view model's Decrease and Increase. One CompositeDisposable holds the
 * localization subscription, the entry and the handler removal for Dispose, and Invalidate runs
 * after the layout is built.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.Common.Types.Ranges;
using Velbebex.Services.Engineering;

namespace GarraRioViews
{
    internal sealed class SpectrumHighestHarmonicView : Grid
    {
        private readonly SpectrumHighestHarmonicViewModel vm;
        private PlusMinusGroup plusMinusGroup;
        private CalculatorEntry<SpectrumHighestHarmonicViewModel> calculatorEntry;
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        public SpectrumHighestHarmonicView(SpectrumHighestHarmonicViewModel viewModel)
        {
            vm = viewModel;
            Initializes();
            vm.Invalidate();
        }

        private void Initializes()
        {
            RowHomogeneous = false;
            // The header spans three homogeneous columns and the group spans one, so the group
            // ends up a third of the grid's width.
            ColumnHomogeneous = true;
            Halign = Align.Fill;
            Hexpand = true;

            var headerLabel = new Label
            {
                HeightRequest = 15,
                Halign = Align.Fill,
                Xalign = 0,
                MarginBottom = 5
            };
            disposable.Add(headerLabel.Localize("Measurements.HighestHarmonic"));

            plusMinusGroup = GetPlusMinusGroup();

            Attach(headerLabel, 0, 0, 3, 1);
            Attach(plusMinusGroup, 0, 1, 1, 1);

            // Disposed immediately after styling the header; nothing else in this view uses it.
            using (var themedCssProvider = new ThemedCssProvider())
            {
                themedCssProvider.ThemeWidget(headerLabel);
            }
        }

        private PlusMinusGroup GetPlusMinusGroup()
        {
            // The localizer is resolved from the default container on every call, and it is used
            // here only to look up the formatters' placeholder text.
            var localization = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
            // Both formatters read fixed values through lambdas, 0 for the SI decimal places and 5
            // for the significant figures, and both are given the same localized placeholder.
            INumberFormatSiDecimalPlaces si = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 0, localization.GetString("CommonTerms.--.--"));
            INumberFormatSignificantFigures significantFig =  NumberFormatSignificantFigures.CreateSignificantFigures(() => 5, localization.GetString("CommonTerms.--.--"));
            // This overload takes the two formatters in place of the trailing count used by the
            // other calculator entries.
            calculatorEntry = new CalculatorEntry<SpectrumHighestHarmonicViewModel> (
                vm,
                viewModel => viewModel.CurrentValue,
                viewModel => viewModel.Range,
                si,
                significantFig,
                PositionType.Bottom);

            disposable.Add(calculatorEntry);

            var entryButton = new Button(calculatorEntry) { Halign = Align.Fill, Valign = Align.Fill, Hexpand = false, Vexpand = false };

            entryButton.ButtonReleaseEvent += EntryButtonOnButtonReleaseEvent;
            // Dispose removes the release handler through this registration.
            disposable.Add(Disposable.Create(() => entryButton.ButtonReleaseEvent -= EntryButtonOnButtonReleaseEvent));

            return new PlusMinusGroup(entryButton, vm.Decrease, vm.Increase, 20, 11, false, true) { Halign = Align.Fill, HeightRequest = 22 };
        }

        private void EntryButtonOnButtonReleaseEvent(object sender, EventArgs e)
        {
            calculatorEntry.ShowPopup();
        }

        /// <summary>
        /// Releases the collected resources on explicit disposal before calling the base Grid
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
