/*
 * Limits logging to a number of captures. The limit is stored as an int, starts at 100 and is kept
 * within 1 to 1,000,000 in steps of one by the base class.
 */
using System;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>Stops logging after a number of captures; off means no capture limit.</summary>
    public class MeasurementLoggingCaptureLimitViewModel : MeasurementLoggingLimitViewModelBase<int>
    {
        private readonly MeasurementsModel _model;

        public MeasurementLoggingCaptureLimitViewModel(MeasurementsModel model) : base(100)
        {
            _model = model;
        }

        protected override string Unit => "";
        protected override double MinimumValue => 1;
        protected override double MaximumValue => 1000000;
        protected override double StepSize => 1;
        protected override double ToDouble(int value) => value;
        protected override int FromDouble(double value) => (int)Math.Round(value);

        /// <summary>
        /// When the limit is off, zero is written to the logger's capture limit.
        /// </summary>
        protected override void Apply() => _model.Logger.CaptureLimit = IsEnabled ? Value : 0;
    }
}
