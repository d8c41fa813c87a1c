using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Viewports;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Measurements
{
    /// <summary>The body of the measurements viewport: the measurement tiles panel.</summary>
    public class MeasurementsMemberBodyViewModel : MemberBodyViewModel
    {
        public MeasurementsMemberBodyViewModel(MeasurementMainGridViewModel grid) : base(grid)
        {
            Grid = grid;
        }

        public MeasurementMainGridViewModel Grid { get; }
    }
}
