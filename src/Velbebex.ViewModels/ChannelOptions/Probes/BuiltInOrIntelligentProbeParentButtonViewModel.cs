using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// Button of a single probe shown by its own name (probes that came with a loaded file).
    /// </summary>
    public class BuiltInOrIntelligentProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public BuiltInOrIntelligentProbeParentButtonViewModel(ChannelSettings channel, ProbeDefinition probe)
            : base(channel, probe.HardwareGroup, new[] { probe })
        {
        }

        /// <summary>"{}" marks the text as literal (not a resource id).</summary>
        public string LabelResourceId => "{}" + Probes[0].Name;

        public string IconResourceId => Velbebex.Helpers.Probes.HardwareGroupLocalizations.ToImageResourceString(HardwareGroup);
    }
}
