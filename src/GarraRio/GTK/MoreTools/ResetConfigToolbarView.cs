/*
 * Reset-configuration toolbar item: passes its ResetConfigurationToolbarViewModel, the ResetConfig
 * label resource and a 216x88 icon resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class ResetConfigToolbarView : MoreToolsItemControl
    {
        public ResetConfigToolbarView(ResetConfigurationToolbarViewModel viewModel) : base(viewModel, "Toolbars.ResetConfig.Label", "IconsImages.MoreTools_ResetConfiguration_alpha_216x88")
        {

        }
    }
}
