/*
 * Open-file entry for the tools panel: ToolsPanelViewBase with the open-menu label and a 216x88
 * icon.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class OpenFileToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public OpenFileToolsPanelView(OpenFileToolsPanelViewModel vm) : base(vm, "Toolbars.OpenMenuLabel", "IconsImages.MoreTools_Open_alpha_216x88")
        {

        }

    }
}
