using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>
    /// Auto-arranges the axes of the channels the selected view shows (each enabled channel gets
    /// its own band, top to bottom), or puts the splitters back to even spacing.
    /// </summary>
    public class AxisLayoutViewModel : ViewModelBase
    {
        public AxisLayoutViewModel(MainViewportGridViewModel grids, System.Func<GraphViewModel> selectedGraph)
        {
            AutoArrange = new RelayCommand(() =>
            {
                var graph = selectedGraph();
                var shown = VelbebexIoC.Default.Resolve<ChannelSettingsModel>().Channels
                    .Where(c => c.IsEnabled && c.IsAvailable && (graph == null || graph.IsChannelVisible(c.Index))).ToList();
                for (int k = 0; k < shown.Count; k++)
                {
                    shown[k].AxisScale = 1.0 / shown.Count;
                    shown[k].AxisOffset = 0.5 - (k + 0.5) / shown.Count;
                }
            });
            Reset = new RelayCommand(() => grids.MainGrid.ResetSplitters());
        }

        public ICommand AutoArrange { get; }

        public ICommand Reset { get; }
    }
}
