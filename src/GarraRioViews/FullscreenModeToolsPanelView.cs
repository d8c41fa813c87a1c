/*
 * Fullscreen-mode entry for the tools panel: ToolsPanelViewBase with the FullscreenMode label
 * resource and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class FullscreenModeToolsPanelView : ToolsPanelViewBase
    {
        public FullscreenModeToolsPanelView(FullscreenModeToolsPanelViewModel vm) : base(vm, "Toolbars.FullscreenMode.Label", "IconsImages.MoreTools_FullscreenMode_alpha_216x88")
        {

        }

    }
}
