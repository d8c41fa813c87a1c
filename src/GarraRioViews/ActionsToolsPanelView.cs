/*
 * Actions entry for the tools panel: ToolsPanelViewBase with the Actions label resource and a
 * 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class ActionsToolsPanelView : ToolsPanelViewBase
    {
        public ActionsToolsPanelView(ActionsToolsPanelViewModel vm) : base(vm, "Toolbars.Actions.Label", "IconsImages.MoreTools_Actions_alpha_216x88")
        {

        }
    }
}
