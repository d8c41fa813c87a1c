/*
 * Viewports tools-panel entry: accepts any MoreToolsViewModelBase, with the Viewports label and a
 * 216x88 icon.
 */
using Velbebex.ViewModels.MoreTools;

namespace GarraRioViews
{
    internal sealed class ViewportsToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public ViewportsToolsPanelView(MoreToolsViewModelBase vm) : base(vm, "Toolbars.Viewports.Label", "IconsImages.MoreTools_Viewports_alpha_216x88")
        {

        }
    }
}
