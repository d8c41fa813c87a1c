using Velbebex.Interfaces.Probes;

namespace Velbebex.Helpers.Probes
{
    /// <summary>
    /// Resource ids of a probe hardware group's label ("Probes.HardwareGroup{group}") and image.
    /// </summary>
    public static class HardwareGroupLocalizations
    {
        public static string ToResourceString(HardwareGroup group) => "Probes.HardwareGroup" + group;

        public static string ToImageResourceString(HardwareGroup group) => "IconsImages.TabIcons_ChannelProbes_alpha_152x72";
    }
}
