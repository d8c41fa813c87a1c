/*
 * Edits a measurement's harmonic noise floor in dB, passing the stepped-value base -200 and 0 as
 * bounds and a step of 10; Increase and Decrease expose the base's step commands.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls
{
    /// <summary>Level below which a harmonic counts as noise.</summary>
    public class SpectrumHarmonicNoiseFloorViewModel : SteppedValueViewModelBase
    {
        /// <summary>
        /// Written values are rounded to whole numbers, e.g. -35.4 is stored as -35.
        /// </summary>
        public SpectrumHarmonicNoiseFloorViewModel(ActiveMeasurement measurement)
            : base("dB", -200, 0, 10, () => measurement.HarmonicNoiseFloor, v => measurement.HarmonicNoiseFloor = Math.Round(v))
        {
        }

        public ICommand Increase => StepUpCommand;
        public ICommand Decrease => StepDownCommand;
    }
}
