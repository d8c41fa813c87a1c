/*
 * Probes tab of the channel panel: builds the intelligent-probe option on the channel, and the
 * probe chooser and probe manager on both the model's ProbeLibrary and the channel. Chooser and
 * manager are handed the same library object, so they work on one shared library. The tab disposes
 * all three with itself.
 */
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// The Probes tab: the intelligent probe, the probe chooser and the probe manager.
    /// </summary>
    public class ChannelOptionsPanelProbesTabViewModel : ViewModelBase
    {
        public ChannelOptionsPanelProbesTabViewModel(ChannelSettingsModel model, ChannelSettings channel)
        {
            VelbebexConnectProbeViewModel = new VelbebexConnectProbeOptionViewModel(channel);
            ProbeOptionViewModel = new ChannelProbeOptionViewModel(model.ProbeLibrary, channel);
            ManageProbesViewModel = new ManageProbesViewModel(model.ProbeLibrary, channel);
        }

        public VelbebexConnectProbeOptionViewModel VelbebexConnectProbeViewModel { get; }

        public ChannelProbeOptionViewModel ProbeOptionViewModel { get; }

        public ManageProbesViewModel ManageProbesViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // All three children are disposed before the base, in construction order.
                VelbebexConnectProbeViewModel.Dispose();
                ProbeOptionViewModel.Dispose();
                ManageProbesViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
