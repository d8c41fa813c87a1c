/*
 * Instruments entry for the tools panel: ToolsPanelViewBase with the Instruments label resource
 * and a 216x88 icon resource.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class InstrumentsToolsPanelView : ToolsPanelViewBase
    {
        public InstrumentsToolsPanelView(InstrumentsToolsPanelViewModel vm) : base(vm, "Toolbars.Instruments.Label", "IconsImages.MoreTools_Instruments_alpha_216x88")
        {

        }

    }
}
