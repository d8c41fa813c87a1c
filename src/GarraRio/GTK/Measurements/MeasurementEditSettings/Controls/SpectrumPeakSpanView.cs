/*
 * Builds a small grid editor for a spectrum peak span count: a localised title across the top row
 * and, beneath it, a plus/minus group. The centre of that group is a button wrapping a calculator
 * entry bound to the view model's CurrentValue and Range. Releasing the button opens the
 * calculator popup, and the minus and plus buttons call the view model's Decrease and Increase.
 * Subscriptions and owned controls are collected in one CompositeDisposable, which is released
 * when the grid is disposed.
 */
using System;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;

namespace GarraRio.GTK.Measurements.MeasurementEditSettings.Controls
{
    /// <summary>
    /// A view that allows users to specify the spectrum peak span value.
    /// </summary>
    public class SpectrumPeakSpanView : Gtk.Grid
    {
        /// <summary>
        /// Supplies the value, range and step methods; set once in the constructor before any
        /// control is built.
        /// </summary>
        private readonly SpectrumPeakSpanViewModel _viewModel;

        private PlusMinusGroup _plusMinusGroup;
        private CalculatorEntry<SpectrumPeakSpanViewModel> _calculatorEntry;

        /// <summary>
        /// Holds the localisation binding, the calculator entry and the event unsubscription, so
        /// disposing it detaches what this view hooked up.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Initialises a new instance of the <see cref="SpectrumPeakSpanView"/> class.
        /// </summary>
        public SpectrumPeakSpanView(SpectrumPeakSpanViewModel viewModel)
        {
            _viewModel = viewModel;

            InitialiseControls();
            InitialiseLayout();

            // Invalidate runs last, after the bound controls exist.
            _viewModel.Invalidate();
        }

        private void InitialiseControls()
        {
            RowHomogeneous = false;
            // With homogeneous columns and a title spanning three of them, the plus/minus group in
            // column 0 gets one third of the width.
            ColumnHomogeneous = true;
            Halign = Gtk.Align.Fill;
            Hexpand = true;

            var titleLabel = new Gtk.Label
            {
                HeightRequest = 15,
                Halign = Gtk.Align.Fill,
                Xalign = 0f,
                MarginBottom = 5
            };

            // Label text comes from the localisation key; the returned subscription is kept so
            // that it ends with the view.
            _disposables.Add(titleLabel.Localize("Measurements.SpectrumPeakSpanBins"));

            _plusMinusGroup = InitialisePlusMinusControl();

            Attach(titleLabel, 0, 0, 3, 1);
            Attach(_plusMinusGroup, 0, 1, 1, 1);

            // The provider lives only for this using block and is disposed right after styling the
            // title label.
            using (ThemedCssProvider cssProvider = new ThemedCssProvider())
            {
                cssProvider.ThemeWidget(titleLabel);
            }
        }
        
        private PlusMinusGroup InitialisePlusMinusControl()
        {
            Gtk.Button headerButton = null;

            var localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

            // One format uses zero decimal places and the other five significant figures; both
            // take their count through a callback and use the same localised string.
            var decimalPlaceFormat = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 0, localizer.GetString("CommonTerms.--.--"));
            var significantFigureFormat = NumberFormatSignificantFigures.CreateSignificantFigures(() => 5, localizer.GetString("CommonTerms.--.--"));
            
            _calculatorEntry = new CalculatorEntry<SpectrumPeakSpanViewModel>(
                _viewModel,
                vm => vm.CurrentValue,
                vm => vm.Range,
                decimalPlaceFormat,
                significantFigureFormat);

            _disposables.Add(_calculatorEntry);

            void OnChartLabelButtonReleaseEvent(object a, EventArgs b)
            {
                _calculatorEntry.ShowPopup();
            }

            headerButton = new Gtk.Button(_calculatorEntry)
            {
                Halign = Gtk.Align.Fill,
                Valign = Gtk.Align.Fill,
                Hexpand = false,
                Vexpand = false
            };

            headerButton.ButtonReleaseEvent += OnChartLabelButtonReleaseEvent;

            // Paired with the subscription above, so that the handler is removed from the button
            // when _disposables is disposed.
            _disposables.Add(
                Disposable.Create(() => { headerButton.ButtonReleaseEvent -= OnChartLabelButtonReleaseEvent; }));
            
            // Decrease and increase go straight to the view model.
            return new PlusMinusGroup(
                headerButton,
                
                _viewModel.Decrease,
                _viewModel.Increase,
                plusMinusButtonWidth: 20,
                plusMinusImageSize: 11,
                largeRadius: false,
                showBorder: true)
            {
                Halign = Gtk.Align.Fill,
                HeightRequest = 22,
            };
        }

        private void InitialiseLayout()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Owned objects are released only on an explicit dispose, not on the finaliser path.
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
