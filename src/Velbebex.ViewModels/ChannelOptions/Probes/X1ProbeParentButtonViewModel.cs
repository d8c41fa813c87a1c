using System.Collections.Generic;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// Parent button of a built-in hardware group (x1, x10, current clamps, ...).
    /// </summary>
    public class X1ProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public X1ProbeParentButtonViewModel(ChannelSettings channel, HardwareGroup hardwareGroup, IEnumerable<ProbeDefinition> probes)
            : base(channel, hardwareGroup, probes)
        {
        }
    }
}
