/*
 * Shows a localized "harmonic noise floor" header above a plus/minus group. The group's middle is
 * a button holding a calculator entry bound to the view model's CurrentValue and Range, and its
 * two sides are wired to the view model's Decrease and Increase. A button release opens the
 * entry's popup. The subscriptions, the entry and the handler removal share one
 * CompositeDisposable, so a single Dispose call releases them all. Invalidate runs after
 * construction, once every binding is in place.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace GarraRioViews
{
    internal sealed class SpectrumHarmonicNoiseFloorView : Grid
    {
        private readonly SpectrumHarmonicNoiseFloorViewModel vm;
        private PlusMinusGroup plusMinusGroup;
        /// <summary>
        /// Held as a field because the release handler calls ShowPopup on it.
        /// </summary>
        private CalculatorEntry<SpectrumHarmonicNoiseFloorViewModel> calculatorEntry;
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        public SpectrumHarmonicNoiseFloorView(SpectrumHarmonicNoiseFloorViewModel viewModel)
        {
            vm = viewModel;
            Initializes();
            vm.Invalidate();
        }

        private void Initializes()
        {
            RowHomogeneous = false;
            // With homogeneous columns and a header spanning three, the group attached at column 0
            // with width 1 takes a third of the width.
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
            disposable.Add(headerLabel.Localize("Measurements.HarmonicNoiseFloor"));

            plusMinusGroup = GetPlusMinusGroup();

            Attach(headerLabel, 0, 0, 3, 1);
            Attach(plusMinusGroup, 0, 1, 1, 1);

            // The provider lives only for this block; it styles the header and is disposed
            // straight away.
            using (var themedCssProvider = new ThemedCssProvider())
            {
                themedCssProvider.ThemeWidget(headerLabel);
            }
        }

        private PlusMinusGroup GetPlusMinusGroup()
        {
            calculatorEntry = new CalculatorEntry<SpectrumHarmonicNoiseFloorViewModel>(
                vm,
                viewModel => viewModel.CurrentValue,
                viewModel => viewModel.Range,
                PositionType.Bottom,
                2);

            // Registered so that disposing the view also releases the entry.
            disposable.Add(calculatorEntry);

            var entryButton = new Button(calculatorEntry) { Halign = Align.Fill, Valign = Align.Fill, Hexpand = false, Vexpand = false };

            entryButton.ButtonReleaseEvent += EntryButtonOnButtonReleaseEvent;
            // Pairs the subscription with its removal, so Dispose detaches the handler from the
            // button.
            disposable.Add(Disposable.Create(() => entryButton.ButtonReleaseEvent -= EntryButtonOnButtonReleaseEvent));

            return new PlusMinusGroup(entryButton, vm.Decrease, vm.Increase, 20, 11, false, true) { Halign = Align.Fill, HeightRequest = 22 };
        }

        private void EntryButtonOnButtonReleaseEvent(object sender, EventArgs e)
        {
            calculatorEntry.ShowPopup();
        }

        /// <summary>
        /// Child resources are released only when disposing is true, and always before the base
        /// Grid disposal.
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
