using Velbebex.ViewModels.Viewports;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Measurements
{
    /// <summary>The header of the measurements viewport, titled Measurements.Title.</summary>
    public class MeasurementsMemberHeaderViewModel : MemberHeaderViewModel
    {
        public MeasurementsMemberHeaderViewModel(MeasurementsMemberBodyViewModel body) : base(body, "Measurements")
        {
        }
    }
}
