using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class SetupWizardToolbarView : MoreToolsItemControl
    {
        /// <summary>
        /// This entry uses the 216x136 icon, unlike the other toolbar buttons.
        /// </summary>
        public SetupWizardToolbarView(SetupWizardToolbarViewModel viewModel) : base(viewModel, "Toolbars.SetupWizard.Label", "IconsImages.MoreTools_SetupWizard_alpha_216x136")
        {

        }
    }
}
