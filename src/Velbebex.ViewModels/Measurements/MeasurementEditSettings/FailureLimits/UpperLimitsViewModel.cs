/*
 * Upper-limit editor: the base class edits through Limit, which reads and writes the measurement's
 * UpperLimit directly, and labels the editor with the upper-limit resource key.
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
    /// <summary>The upper failure limit: a value above it fails.</summary>
    public class UpperLimitsViewModel : FailureLimitsViewModelBase
    {
        public UpperLimitsViewModel(ActiveMeasurement measurement) : base(measurement)
        {
        }

        public override string LabelResourceId => "Measurements.FailureLimits.Upper";

        protected override double? Limit
        {
            get => Measurement.UpperLimit;
            // Null passes straight through, so the measurement can have no upper limit at all.
            set => Measurement.UpperLimit = value;
        }
    }
}
