/*
 * Waveform-manager toolbar item built on MoreToolsItemControl with its own label and icon
 * resources; once base construction finishes it sets BetaIconVisible to false.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class WaveformManagerToolbarView : MoreToolsItemControl
    {
        public WaveformManagerToolbarView(WaveformManagerToolbarViewModel viewModel) : base(viewModel, "Toolbars.WaveformManager.Label", "IconsImages.MoreTools_WaveformManager_alpha_216x88")
        {
            this.BetaIconVisible = false;
        }
    }
}
