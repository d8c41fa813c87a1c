/*
 * Default-setup entry for the tools panel: ToolsPanelViewBase with the DefaultSetup label resource
 * and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class DefaultSetupToolsPanelView : ToolsPanelViewBase
    {
        public DefaultSetupToolsPanelView(DefaultSetupToolsPanelViewModel vm) : base(vm, "Toolbars.DefaultSetup.Label", "IconsImages.MoreTools_DefaultSetup_alpha_216x88")
        {

        }
    }
}
