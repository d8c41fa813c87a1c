/*
 * Reset-configuration entry for the options panel: OptionsToolPanelBase with the ResetConfig label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class ResetConfigurationOptionsToolView : OptionsToolPanelBase
    {
        public ResetConfigurationOptionsToolView(ResetConfigurationToolViewModel vm) : base(vm, "Toolbars.ResetConfig.Label", "IconsImages.MoreTools_ResetConfiguration_alpha_216x136")
        {

        }
    }
}
