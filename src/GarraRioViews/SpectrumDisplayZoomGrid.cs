/*
 * Lays out start and stop zoom controls for the spectrum display, each a calculator-style entry
 * bound to a SpectrumDisplayZoomOptionViewModel value and range. Every entry is wrapped in an
 * EventBox whose button release opens the entry's popup. That box is then wrapped in a
 * PlusMinusGroup wired to the view model's decrease and increase methods. All controls and event
 * subscriptions are collected in one CompositeDisposable and released on Dispose, and the view
 * model is invalidated once after the controls are built.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Spectrum.Options;
using Velbebex.Services.Engineering;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;

namespace GarraRioViews
{
    /// <summary>
    /// Four homogeneous columns: start controls span columns 0 and 1, and stop controls span
    /// columns 2 and 3, with the help button in column 3 of the label row.
    /// </summary>
    internal sealed class SpectrumDisplayZoomGrid : Grid
    {
        private readonly SpectrumDisplayZoomOptionViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Assigned in CreateStartZoom and attached in Init, so the create calls must come before
        /// the Attach calls.
        /// </summary>
        private PlusMinusGroup startZoomDecreaseIncrease;

        private PlusMinusGroup stopZoomDecreaseIncrease;

        public SpectrumDisplayZoomGrid(SpectrumDisplayZoomOptionViewModel viewModel)
        {
            this.viewModel = viewModel;
            Init();

            // Called after Init so that anything it raises reaches controls that are already bound
            // to the view model.
            viewModel.Invalidate();
        }

        private void Init()
        {
            Halign = Align.Fill;
            Hexpand = false;
            ColumnHomogeneous = true;

            var LabelWasteScale_0 = new Label
            {
                Halign = Align.Fill,
                Xalign = 0,
                MarginBottom = 5
            };
            disposables.Add(LabelWasteScale_0.Localize("Spectrum.Start"));

            // The 4-pixel left margin matches the stop group's left margin so the caption lines up
            // with the control beneath it.
            var LabelWasteScale_1 = new Label
            {
                Halign = Align.Fill,
                Xalign = 0,
                MarginBottom = 5,
                MarginLeft = 4
            };
            disposables.Add(LabelWasteScale_1.Localize("Spectrum.Stop"));

            var helpBtnDisplayZoom = new ContextHelpButton("Spectrum.DisplayZoomInfo",
                                                            "IconsImages.General_InfoButton_alpha_40x40")
            {
                Halign = Align.End,
                MarginBottom = 5
            };
            disposables.Add(helpBtnDisplayZoom);

            CreateStartZoom();
            CreateStopZoom();

            // Row 0 holds the captions and help button, and row 1 holds the plus-minus groups. The
            // start pair spans two columns, mirroring the stop pair.
            Attach(LabelWasteScale_0, 0, 0, 2, 1);
            Attach(startZoomDecreaseIncrease, 0, 1, 2, 1);
            Attach(LabelWasteScale_1, 2, 0, 1, 1);
            Attach(helpBtnDisplayZoom, 3, 0, 1, 1);
            Attach(stopZoomDecreaseIncrease, 2, 1, 2, 1);

            // The provider is only needed while theming the two captions and is disposed at the
            // end of the block.
            using (var provider = new ThemedCssProvider())
            {
                provider.ThemeWidget(LabelWasteScale_0);
                provider.ThemeWidget(LabelWasteScale_1);
            }
        }

        private void CreateStartZoom()
        {
            // Binds to StartZoom for the value and StartZoomRange for its limits through
            // expression selectors on the view model.
            var startZoom = new CalculatorEntry<SpectrumDisplayZoomOptionViewModel>(viewModel,
                                                                                vm => vm.StartZoom,
                                                                                vm => vm.StartZoomRange,
                                                                                PositionType.Bottom,
                                                                                3,
                                                                                false,
                                                                                null,
                                                                                CalculatorCommitModel.Eager);
            startZoom.DontCropLeft();

            disposables.Add(startZoom);

            // The entry sits inside an EventBox so that a button release anywhere on it opens the
            // popup.
            var startZoomEventBox = new EventBox();
            startZoomEventBox.Add(startZoom);
            // FromEventPattern attaches the handler on subscribe and detaches it when the
            // subscription is disposed, so storing it in disposables unhooks the event on Dispose.
            disposables.Add(Observable.FromEventPattern<ButtonReleaseEventHandler, ButtonReleaseEventArgs>(
                                                        eh => startZoomEventBox.ButtonReleaseEvent += eh,
                                                        eh => startZoomEventBox.ButtonReleaseEvent -= eh)
                                        .Subscribe(x =>
                                                    {
                                                        startZoom.ShowPopup();
                                                    }));
            // Method groups are passed, so the minus and plus buttons call the view model directly
            // rather than editing the entry.
            startZoomDecreaseIncrease = new PlusMinusGroup(startZoomEventBox,
                                                            viewModel.DecreaseStartZoom,
                                                            viewModel.IncreaseStartZoom,
                                                            20, 11, false, true)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = false,
                MarginRight = 4
            };
            disposables.Add(startZoomDecreaseIncrease);
        }

        private void CreateStopZoom()
        {
            // Same construction as the start entry but bound to StopZoom and StopZoomRange.
            var stopZoom = new CalculatorEntry<SpectrumDisplayZoomOptionViewModel>(viewModel,
                                                                                    vm => vm.StopZoom,
                                                                                    vm => vm.StopZoomRange,
                                                                                    PositionType.Bottom,
                                                                                    3,
                                                                                    false,
                                                                                    null,
                                                                                    CalculatorCommitModel.Eager);
            stopZoom.DontCropLeft();
            disposables.Add(stopZoom);

            var stopZoomEventBox = new EventBox();
            stopZoomEventBox.Add(stopZoom);

            // Same popup wiring as the start entry, scoped to the stop box.
            disposables.Add(Observable.FromEventPattern<ButtonReleaseEventHandler, ButtonReleaseEventArgs>(
                                                        eh => stopZoomEventBox.ButtonReleaseEvent += eh,
                                                        eh => stopZoomEventBox.ButtonReleaseEvent -= eh)
                                        .Subscribe(x =>
                                                    {
                                                        stopZoom.ShowPopup();
                                                    }));
            // Uses the stop decrease and increase methods, with the gap margin on its left side.
            stopZoomDecreaseIncrease = new PlusMinusGroup(stopZoomEventBox,
                                                            viewModel.DecreaseStopZoom,
                                                            viewModel.IncreaseStopZoom,
                                                            20, 11, false, true)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = false,
                MarginLeft = 4
            };
            disposables.Add(stopZoomDecreaseIncrease);
        }

        /// <summary>
        /// Managed children and subscriptions are released only when disposing is true, and before
        /// the base widget is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
