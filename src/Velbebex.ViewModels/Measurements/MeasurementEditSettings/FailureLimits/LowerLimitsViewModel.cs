/*
 * Lower-limit editor: the base class edits through Limit, which reads and writes the measurement's
 * LowerLimit directly, and labels the editor with the lower-limit resource key.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits
{
    /// <summary>The lower failure limit: a value below it fails.</summary>
    public class LowerLimitsViewModel : FailureLimitsViewModelBase
    {
        public LowerLimitsViewModel(ActiveMeasurement measurement) : base(measurement)
        {
        }

        public override string LabelResourceId => "Measurements.FailureLimits.Lower";

        protected override double? Limit
        {
            get => Measurement.LowerLimit;
            // Null passes straight through, so the measurement can have no lower limit at all.
            set => Measurement.LowerLimit = value;
        }
    }
}
