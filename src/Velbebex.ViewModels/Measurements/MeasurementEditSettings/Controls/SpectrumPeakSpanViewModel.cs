/*
 * Edits the number of bins either side of a peak counted as the peak, from 0 to 50 in steps of 1,
 * through the stepped-value base.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls
{
    /// <summary>Bins either side of a spectrum peak counted as the peak.</summary>
    public class SpectrumPeakSpanViewModel : SteppedValueViewModelBase
    {
        /// <summary>
        /// Written values are rounded to an integer before being stored, e.g. 7.6 is stored as 8.
        /// </summary>
        public SpectrumPeakSpanViewModel(ActiveMeasurement measurement)
            : base("", 0, 50, 1, () => measurement.PeakSpan, v => measurement.PeakSpan = (int)Math.Round(v))
        {
        }

        public ICommand Increase => StepUpCommand;
        public ICommand Decrease => StepDownCommand;
    }
}
