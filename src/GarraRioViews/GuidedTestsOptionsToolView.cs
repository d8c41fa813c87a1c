/*
 * Guided-tests entry for the options panel: OptionsToolPanelBase with the GuidedTests label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class GuidedTestsOptionsToolView : OptionsToolPanelBase
    {
        public GuidedTestsOptionsToolView(GuidedTestsToolViewModel vm) : base(vm, "Toolbars.GuidedTests.Label", "IconsImages.MoreTools_GuidedTests_alpha_216x136")
        {

        }

    }
}
