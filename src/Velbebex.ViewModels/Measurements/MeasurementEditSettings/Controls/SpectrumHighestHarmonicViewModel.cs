/*
 * Edits the highest harmonic counted, from 2 to 50 in steps of 1; Increase and Decrease expose the
 * base's step commands.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls
{
    /// <summary>Highest harmonic counted by the harmonic measurements.</summary>
    public class SpectrumHighestHarmonicViewModel : SteppedValueViewModelBase
    {
        /// <summary>
        /// Written values are rounded to an integer; Math.Round rounds halves to even, so 3.5 is
        /// stored as 4.
        /// </summary>
        public SpectrumHighestHarmonicViewModel(ActiveMeasurement measurement)
            : base("", 2, 50, 1, () => measurement.HighestHarmonic, v => measurement.HighestHarmonic = (int)Math.Round(v))
        {
        }

        public ICommand Increase => StepUpCommand;
        public ICommand Decrease => StepDownCommand;
    }
}
