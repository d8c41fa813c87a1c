/*
 * Copy-as-text entry for the tools panel: ToolsPanelViewBase with the CopyAsText label resource
 * and a 216x88 icon.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class CopyAsTextToolsPanelView : ToolsPanelViewBase
    {
        public CopyAsTextToolsPanelView(CopyAsTextToolsPanelViewModel vm) : base(vm, "Toolbars.CopyAsText.Label", "IconsImages.MoreTools_CopyAsText_alpha_216x88")
        {

        }

    }
}
