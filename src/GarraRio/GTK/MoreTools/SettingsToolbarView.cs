/*
 * Settings toolbar item: passes its SettingsToolbarViewModel, the settings label resource and a
 * 216x88 icon resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class SettingsToolbarView : MoreToolsItemControl
    {
        public SettingsToolbarView(SettingsToolbarViewModel viewModel) : base(viewModel, "Toolbars.Settings.Label", "IconsImages.MoreTools_Settings_alpha_216x88")
        {

        }
    }
}
