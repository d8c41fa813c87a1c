/*
 * Waveform-manager tools-panel entry. The base field already starts false, so its BetaIconVisible
 * assignment returns early and leaves the inner control untouched.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class WaveformManagerToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public WaveformManagerToolsPanelView(WaveformManagerToolsPanelViewModel vm) : base(vm, "Toolbars.WaveformManager.Label", "IconsImages.MoreTools_WaveformManager_alpha_216x88")
        {
            this.BetaIconVisible = false;
        }
    }
}
