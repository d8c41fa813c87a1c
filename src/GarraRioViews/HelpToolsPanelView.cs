/*
 * Help entry for the tools panel: ToolsPanelViewBase with the Help label resource and a 216x88
 * icon.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class HelpToolsPanelView : ToolsPanelViewBase
    {
        public HelpToolsPanelView(HelpToolsPanelViewModel vm) : base(vm, "Toolbars.Help.Label", "IconsImages.MoreTools_Help_alpha_216x88")
        {

        }

    }
}
