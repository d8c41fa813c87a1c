/*
 * Waveform-library toolbar item: passes its WaveformLibraryToolbarViewModel, the matching label
 * resource and a 216x88 icon resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class WaveformLibraryToolbarView : MoreToolsItemControl
    {
        public WaveformLibraryToolbarView(WaveformLibraryToolbarViewModel viewModel) : base(viewModel, "Toolbars.WaveformLibrary.Label", "IconsImages.MoreTools_WaveformLibrary_alpha_216x88")
        {

        }
    }
}
