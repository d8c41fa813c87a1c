/*
 * Groups a measurement's upper and lower failure-limit editors with its fail count. Both editors
 * are created at construction for the same measurement and are disposed together with this view
 * model. FailCount reads the measurement's statistics every time it is asked.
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
    /// <summary>
    /// The failure limits section of a measurement's settings: upper and lower limit.
    /// </summary>
    public class FailureLimitsViewModel : ViewModelBase
    {
        public FailureLimitsViewModel(ActiveMeasurement measurement)
        {
            // A null measurement throws here, before either limit editor is built.
            Measurement = measurement ?? throw new ArgumentNullException(nameof(measurement));
            UpperLimitsViewModel = new UpperLimitsViewModel(measurement);
            LowerLimitsViewModel = new LowerLimitsViewModel(measurement);
        }

        public ActiveMeasurement Measurement { get; }

        public UpperLimitsViewModel UpperLimitsViewModel { get; }

        public LowerLimitsViewModel LowerLimitsViewModel { get; }

        /// <summary>Breaches counted since the limits were last changed.</summary>
        public int FailCount => Measurement.Statistics.FailCount;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The limit editors are owned here, so they are disposed only when disposing is
                // true.
                UpperLimitsViewModel.Dispose();
                LowerLimitsViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
