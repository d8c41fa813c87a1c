/*
 * Auto-setup entry for the tools panel: ToolsPanelViewBase with the AutoSetup label resource and a
 * 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class AutoSetupToolsPanelView : ToolsPanelViewBase
    {
        public AutoSetupToolsPanelView(AutoSetupToolsPanelViewModel vm) : base(vm, "Toolbars.AutoSetup.Label", "IconsImages.MoreTools_AutoSetup_alpha_216x88")
        {

        }

    }
}
