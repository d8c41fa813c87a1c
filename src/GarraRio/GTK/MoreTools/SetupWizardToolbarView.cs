/*
 * Setup-wizard toolbar item: passes its SetupWizardToolbarViewModel, the matching label resource
 * and a 216x88 icon resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class SetupWizardToolbarView : MoreToolsItemControl
    {
        public SetupWizardToolbarView(SetupWizardToolbarViewModel viewModel) : base(viewModel, "Toolbars.SetupWizard.Label", "IconsImages.MoreTools_SetupWizard_alpha_216x88")
        {

        }
    }
}
