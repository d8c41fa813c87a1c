/*
 * Builds the settings for a harmonic spectrum measurement by putting four controls on top of the
 * shared base settings: peak span, highest harmonic, harmonic search range and harmonic noise
 * floor. Each control is given the same measurement, is created once in the constructor and is
 * exposed read-only. The view therefore binds to a fixed set of children for the life of this
 * object.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>Settings of a harmonic measurement (THD, SNR, ...): source, peak span, highest harmonic and search range.</summary>
    public class SpectrumMeasurementWithHarmonicsEditViewModel : MeasurementEditViewModelBase
    {
        public SpectrumMeasurementWithHarmonicsEditViewModel(MeasurementsModel model, ActiveMeasurement measurement) : base(model, measurement)
        {
            PeakSpanVm = new SpectrumPeakSpanViewModel(measurement);
            HighestHarmonicVm = new SpectrumHighestHarmonicViewModel(measurement);
            HarmonicSearchRangeVm = new SpectrumHarmonicSearchRangeViewModel(measurement);
            HarmonicNoiseFloorVm = new SpectrumHarmonicNoiseFloorViewModel(measurement);
        }

        public SpectrumPeakSpanViewModel PeakSpanVm { get; }
        public SpectrumHighestHarmonicViewModel HighestHarmonicVm { get; }
        public SpectrumHarmonicSearchRangeViewModel HarmonicSearchRangeVm { get; }
        public SpectrumHarmonicNoiseFloorViewModel HarmonicNoiseFloorVm { get; }
    }
}
