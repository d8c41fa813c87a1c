using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// A parent button of the probe chooser standing for one hardware group. With one probe a click
    /// picks it; with several it shows the group's probes as child buttons.
    /// </summary>
    public abstract class ProbeParentButtonViewModelBase : ProbeButtonViewModelBase
    {
        protected ProbeParentButtonViewModelBase(ChannelSettings channel, HardwareGroup hardwareGroup, IEnumerable<ProbeDefinition> probes)
            : base(channel)
        {
            HardwareGroup = hardwareGroup;
            Probes = probes.ToList().AsReadOnly();
        }

        public HardwareGroup HardwareGroup { get; }

        public IReadOnlyList<ProbeDefinition> Probes { get; }

        public bool HasChildren => Probes.Count > 1;

        protected override bool IsSelectedProbe(ProbeDefinition probe) => Probes.Contains(probe);

        protected override void OnSelect()
        {
            if (HasChildren) RequestExpand();
            else if (Probes.Count == 1) Channel.Probe = Probes[0];
        }
    }
}
