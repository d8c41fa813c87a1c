/*
 * Waveform-library entry for the tools panel: ToolsPanelViewBase with the WaveformLibrary label
 * resource and a 216x88 icon resource.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class WaveformLibraryToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public WaveformLibraryToolsPanelView(WaveformLibraryToolsPanelViewModel vm) : base(vm, "Toolbars.WaveformLibrary.Label", "IconsImages.MoreTools_WaveformLibrary_alpha_216x88")
        {

        }
    }
}
