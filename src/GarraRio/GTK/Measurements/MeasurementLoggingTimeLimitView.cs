/*
 * Limit row for a TimeSpan logging limit: labels the toggle with the "Measurements.Time" resource
 * and shows the calculator value to one decimal place.
 */
using Velbebex.ViewModels.Measurements;
using System;

namespace GarraRio.GTK.Measurements
{
  public class MeasurementLoggingTimeLimitView : MeasurementLoggingLimitViewBase<MeasurementLoggingTimeLimitViewModel, TimeSpan>
  {
    public MeasurementLoggingTimeLimitView(MeasurementLoggingTimeLimitViewModel viewModel)
      : base(viewModel) { }

    protected override string ToggleResourceId => "Measurements.Time";

    protected override int CalculatorDecimalPlaces => 1;
  }
}
