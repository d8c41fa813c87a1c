using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// Button of one custom probe of the library, labelled with its name.
    /// </summary>
    public class CustomProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public CustomProbeParentButtonViewModel(ChannelSettings channel, ProbeDefinition probe)
            : base(channel, probe.HardwareGroup, new[] { probe })
        {
        }

        public string CustomProbeName => Probes[0].Name;
    }
}
