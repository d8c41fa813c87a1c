/*
 * Copy-as-image entry for the tools panel: ToolsPanelViewBase with the CopyAsImage label resource
 * and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class CopyAsImageToolsPanelView : ToolsPanelViewBase
    {
        public CopyAsImageToolsPanelView(CopyAsImageToolsPanelViewModel vm) : base(vm, "Toolbars.CopyAsImage.Label", "IconsImages.MoreTools_CopyAsImage_alpha_216x88")
        {

        }

    }
}
