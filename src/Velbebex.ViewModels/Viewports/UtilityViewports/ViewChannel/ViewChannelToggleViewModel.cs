/*
 * Builds one source toggle per analog channel letter of the device info, each starting from the
 * selected graph's visibility for that channel. A click writes the new state back to whichever
 * graph is selected at click time.
 */
using System;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>The channels shown in the selected view: one button per analog channel, on when drawn.</summary>
    public class ViewChannelToggleViewModel : DataSourceToggleViewModelBase
    {
        private readonly CaptureSession _session;
        private readonly Func<GraphViewModel> _graph;

        public ViewChannelToggleViewModel(CaptureSession session, Func<GraphViewModel> selectedGraph)
        {
            _session = session;
            _graph = selectedGraph;
            Refresh();
        }

        public override void Refresh()
        {
            ChannelToggleItems.Clear();
            var graph = _graph();
            var letters = _session.Devices.Info?.AnalogChannels;
            // With no device info or no channel list, the toggle list stays empty.
            if (letters == null) return;
            for (int i = 0; i < letters.Count; i++)
            {
                // Copies the loop variable so each callback keeps its own channel index instead of
                // the final value of i.
                int index = i;
                // With no graph selected, every channel starts as shown; at click time a missing
                // graph makes the write a no-op.
                ChannelToggleItems.Add(new DataSourceToggleItemViewModel(letters[i], graph?.IsChannelVisible(i) ?? true,
                    item => _graph()?.SetChannelVisible(index, item.Enabled)));
            }
        }
    }
}
