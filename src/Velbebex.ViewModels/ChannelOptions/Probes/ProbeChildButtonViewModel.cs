using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// A probe button under an expanded hardware group; a click picks the probe.
    /// </summary>
    public class ProbeChildButtonViewModel : ProbeButtonViewModelBase
    {
        public ProbeChildButtonViewModel(ChannelSettings channel, ProbeDefinition probe)
            : base(channel)
        {
            Probe = probe;
        }

        public ProbeDefinition Probe { get; }

        protected override bool IsSelectedProbe(ProbeDefinition probe) => ReferenceEquals(probe, Probe);

        protected override void OnSelect() => Channel.Probe = Probe;
    }
}
