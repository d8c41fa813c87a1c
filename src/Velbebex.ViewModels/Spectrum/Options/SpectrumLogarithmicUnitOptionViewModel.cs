/*
 * Holds the Y-axis logarithmic unit choice and its two parameters on the spectrum settings model:
 * the dBm load impedance and the arbitrary-dB reference voltage. The unit is stored as a plain
 * string, and the flags compare it with the same literals the choice list holds. Every write
 * clamps the value, stores it and raises the model change.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The logarithmic unit of the Y axis (dBV, dBu, dBm, arbitrary dB), with the load impedance of
    /// dBm and the reference level of arbitrary dB; enabled with a logarithmic Y scale.
    /// </summary>
    public class SpectrumLogarithmicUnitOptionViewModel : SpectrumOptionViewModelBase
    {
        public SpectrumLogarithmicUnitOptionViewModel(SpectrumSettingsModel model) : base(model)
        {
            // Doubling and halving step the impedance by factors of two. For example, 50 Ω goes up
            // to 100 Ω and down to 25 Ω, always within 1 Ω..1 MΩ.
            IncreaseDbm = new RelayCommand(() => SetDbm(Model.DbmImpedance * 2));
            DecreaseDbm = new RelayCommand(() => SetDbm(Model.DbmImpedance / 2));
            // Steps the reference voltage by decades, for example 1 V to 10 V or 0.1 V, within 1
            // µV..1 kV.
            IncreaseArbitraryDb = new RelayCommand(() => SetArbitrary(Model.ArbitraryDbReference * 10));
            DecreaseArbitraryDb = new RelayCommand(() => SetArbitrary(Model.ArbitraryDbReference / 10));
        }

        /// <summary>
        /// These strings are the stored values, so they must match the literals tested below.
        /// </summary>
        public ObservableCollection<string> ScaleUnitsCollection { get; } = new ObservableCollection<string> { "dBV", "dBu", "dBm", "ArbitraryDb" };

        public string CurrentScaleUnit
        {
            get => Model.LogarithmicUnit;
            set
            {
                // Null and the current unit are ignored, so reselecting a unit raises no model
                // change.
                if (value == null || value == Model.LogarithmicUnit) return;
                Model.LogarithmicUnit = value;
                Model.RaiseChanged();
            }
        }

        /// <summary>
        /// All unit controls apply only with a logarithmic Y scale.
        /// </summary>
        public bool IsEnabled => Model.YScale == "Logarithmic";
        public bool IsDbmSelected => Model.LogarithmicUnit == "dBm";
        public bool IsArbitraryDbSelected => Model.LogarithmicUnit == "ArbitraryDb";
        /// <summary>
        /// The value entry is used only by dBm, which needs a load impedance, and by arbitrary dB,
        /// which needs a reference.
        /// </summary>
        public bool IsCustomValueEnabled => IsEnabled && (IsDbmSelected || IsArbitraryDbSelected);

        public EngineeringNumber DbmValue
        {
            get => new EngineeringNumber(Model.DbmImpedance, "Ω");
            set { if (value != null) SetDbm(value.Value); }
        }

        public Range<EngineeringNumber> DbmRange => new Range<EngineeringNumber>(new EngineeringNumber(1.0, "Ω"), new EngineeringNumber(1e6, "Ω"));

        public EngineeringNumber ArbitraryDbValue
        {
            get => new EngineeringNumber(Model.ArbitraryDbReference, "V");
            set { if (value != null) SetArbitrary(value.Value); }
        }

        public Range<EngineeringNumber> ArbitraryDbRange => new Range<EngineeringNumber>(new EngineeringNumber(1e-6, "V"), new EngineeringNumber(1e3, "V"));

        public ICommand IncreaseDbm { get; }
        public ICommand DecreaseDbm { get; }
        public ICommand IncreaseArbitraryDb { get; }
        public ICommand DecreaseArbitraryDb { get; }

        private void SetDbm(double ohms)
        {
            // Values are clamped to DbmRange, so calculator entries and steps obey the same
            // bounds.
            Model.DbmImpedance = Math.Max(1, Math.Min(1e6, ohms));
            Model.RaiseChanged();
        }

        private void SetArbitrary(double volts)
        {
            // Values are clamped to ArbitraryDbRange.
            Model.ArbitraryDbReference = Math.Max(1e-6, Math.Min(1e3, volts));
            Model.RaiseChanged();
        }
    }
}
