/*
 * Math-channels entry for the options panel: OptionsToolPanelBase with the MathChannels label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class MathChannelsOptionsToolView : OptionsToolPanelBase
    {
        public MathChannelsOptionsToolView(MathChannelsToolViewModel vm) : base(vm, "Toolbars.MathChannels.Label", "IconsImages.MoreTools_MathsChannels_alpha_216x136")
        {

        }
    }
}
