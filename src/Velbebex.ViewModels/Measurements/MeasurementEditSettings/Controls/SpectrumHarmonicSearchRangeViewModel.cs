/*
 * Edits the number of bins searched either side of each harmonic, from 0 to 50 in steps of 1;
 * Increase and Decrease expose the base's step commands.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls
{
    /// <summary>Bins either side of each harmonic searched for its peak.</summary>
    public class SpectrumHarmonicSearchRangeViewModel : SteppedValueViewModelBase
    {
        /// <summary>
        /// Written values are rounded to an integer; Math.Round rounds halves to even, so 2.5 is
        /// stored as 2.
        /// </summary>
        public SpectrumHarmonicSearchRangeViewModel(ActiveMeasurement measurement)
            : base("", 0, 50, 1, () => measurement.HarmonicSearchRange, v => measurement.HarmonicSearchRange = (int)Math.Round(v))
        {
        }

        public ICommand Increase => StepUpCommand;
        public ICommand Decrease => StepDownCommand;
    }
}
