/*
 * Guided-tests entry for the tools panel: ToolsPanelViewBase with the GuidedTests label resource
 * and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class GuidedTestsToolsPanelView : ToolsPanelViewBase
    {
        public GuidedTestsToolsPanelView(GuidedTestsToolsPanelViewModel vm) : base(vm, "Toolbars.GuidedTests.Label", "IconsImages.MoreTools_GuidedTests_alpha_216x88")
        {

        }

    }
}
