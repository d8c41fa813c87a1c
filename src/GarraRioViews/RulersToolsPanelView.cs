/*
 * Rulers tools-panel entry: accepts any MoreToolsViewModelBase, with the Rulers label and a 216x88
 * icon.
 */
using Velbebex.ViewModels.MoreTools;

namespace GarraRioViews
{
    internal sealed class RulersToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public RulersToolsPanelView(MoreToolsViewModelBase vm) : base(vm, "Toolbars.Rulers.Label", "IconsImages.MoreTools_Ruler_alpha_216x88")
        {

        }
    }
}
