/*
 * Save-file entry for the tools panel: ToolsPanelViewBase with the SaveDialog label resource and a
 * 216x88 icon.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class SaveFileToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public SaveFileToolsPanelView(SaveFileToolsPanelViewModel vm) : base(vm, "Toolbars.SaveDialog.Label", "IconsImages.MoreTools_Save_alpha_216x88")
        {

        }
    }
}
