using System.Collections.Generic;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// Parent button of a hardware group that an intelligent probe of the device belongs to, drawn in colour.
    /// </summary>
    public class IntelligentX1ProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public IntelligentX1ProbeParentButtonViewModel(ChannelSettings channel, HardwareGroup hardwareGroup, IEnumerable<ProbeDefinition> probes)
            : base(channel, hardwareGroup, probes)
        {
        }

        public string IconResourceId => Velbebex.Helpers.Probes.HardwareGroupLocalizations.ToImageResourceString(HardwareGroup);
    }
}
