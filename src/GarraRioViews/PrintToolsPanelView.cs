/*
 * Print entry for the tools panel: ToolsPanelViewBase with the Print label resource and a 216x88
 * icon.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class PrintToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public PrintToolsPanelView(PrintToolsPanelViewModel vm) : base(vm, "Toolbars.Print.Label", "IconsImages.MoreTools_Print_alpha_216x88")
        {

        }
    }
}
