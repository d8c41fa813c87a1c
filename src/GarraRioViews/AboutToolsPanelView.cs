/*
 * About entry for the tools panel: ToolsPanelViewBase with the About label resource and a 216x88
 * icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class AboutToolsPanelView : ToolsPanelViewBase
    {
        public AboutToolsPanelView(AboutToolsPanelViewModel vm) : base(vm, "Toolbars.About.Label", "IconsImages.MoreTools_AboutGarraRio_alpha_216x88")
        {

        }
    }
}
