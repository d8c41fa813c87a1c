/*
 * Builds the settings view model for a spectrum peak measurement: the base handles the shared
 * settings, and this class adds one peak-span control bound to the same measurement.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>Settings of a spectrum peak measurement: source channel and peak span.</summary>
    public class SpectrumMeasurementEditViewModel : MeasurementEditViewModelBase
    {
        public SpectrumMeasurementEditViewModel(MeasurementsModel model, ActiveMeasurement measurement) : base(model, measurement)
        {
            PeakSpanVm = new SpectrumPeakSpanViewModel(measurement);
        }

        public SpectrumPeakSpanViewModel PeakSpanVm { get; }
    }
}
