/*
 * Reference-waveforms entry for the tools panel: ToolsPanelViewBase with the ReferenceWaveform
 * label resource and a 216x88 icon resource.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class ReferenceWaveformsToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public ReferenceWaveformsToolsPanelView(ReferenceWaveformsToolsPanelViewModel vm) : base(vm, "Toolbars.ReferenceWaveform.Label", "IconsImages.MoreTools_ReferenceWaveforms_alpha_216x88")
        {

        }
    }
}
