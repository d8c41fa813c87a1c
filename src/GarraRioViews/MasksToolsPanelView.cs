/*
 * Masks entry for the tools panel: ToolsPanelViewBase with the Masks label resource and a 216x88
 * icon.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class MasksToolsPanelView : ToolsPanelViewBase
    {
        public MasksToolsPanelView(MasksToolsPanelViewModel vm) : base(vm, "Toolbars.Masks.Label", "IconsImages.MoreTools_Masks_alpha_216x88")
        {

        }
    }
}
