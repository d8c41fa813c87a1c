/*
 * Capture-count limit setting for measurement logging. It gives the base view the toggle label
 * resource and zero calculator decimal places, so the count is entered as a whole number.
 */
using Velbebex.ViewModels.Measurements;

namespace GarraRio.GTK.Measurements
{
  /// <summary>
  /// Measurement logging setting representing the number of captures.
  /// </summary>
  public class MeasurementLoggingCaptureLimitView : MeasurementLoggingLimitViewBase<MeasurementLoggingCaptureLimitViewModel, int>
  {
    public MeasurementLoggingCaptureLimitView(MeasurementLoggingCaptureLimitViewModel viewModel)
      : base(viewModel)
    {
    }

    protected override string ToggleResourceId => "CommonTerms.Captures";
    protected override int CalculatorDecimalPlaces => 0;
  }
}
