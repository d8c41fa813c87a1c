/*
 * Setup-wizard entry for the tools panel: ToolsPanelViewBase with the SetupWizard label resource
 * and a 216x88 icon.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class SetupWizardToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public SetupWizardToolsPanelView(SetupWizardToolsPanelViewModel vm) : base(vm, "Toolbars.SetupWizard.Label", "IconsImages.MoreTools_SetupWizard_alpha_216x88")
        {

        }
    }
}
