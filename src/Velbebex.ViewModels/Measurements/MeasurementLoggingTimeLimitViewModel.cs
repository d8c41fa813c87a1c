/*
 * Limits logging by elapsed time. The limit starts at one minute, is clamped by the base class to
 * 1 through 7 × 24 × 3600 = 604,800 seconds and steps by 10 seconds.
 */
using System;
using Velbebex.GarraRio.Model.Measurements;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>Stops logging after a time; off means no time limit.</summary>
    public class MeasurementLoggingTimeLimitViewModel : MeasurementLoggingLimitViewModelBase<TimeSpan>
    {
        private readonly MeasurementsModel _model;

        public MeasurementLoggingTimeLimitViewModel(MeasurementsModel model) : base(TimeSpan.FromMinutes(1))
        {
            _model = model;
        }

        protected override string Unit => "s";
        protected override double MinimumValue => 1;
        protected override double MaximumValue => 7 * 24 * 3600;
        protected override double StepSize => 10;
        protected override double ToDouble(TimeSpan value) => value.TotalSeconds;
        /// <summary>
        /// Seconds are rounded to whole values, so 12.6 becomes a 13-second limit.
        /// </summary>
        protected override TimeSpan FromDouble(double value) => TimeSpan.FromSeconds(Math.Round(value));

        /// <summary>
        /// When the limit is off, TimeSpan.Zero is written as the time limit.
        /// </summary>
        protected override void Apply() => _model.Logger.TimeLimit = IsEnabled ? Value : TimeSpan.Zero;
    }
}
