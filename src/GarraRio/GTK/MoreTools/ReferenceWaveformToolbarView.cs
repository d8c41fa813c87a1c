/*
 * Reference-waveform toolbar item: passes its ReferenceWaveformToolbarViewModel, the matching
 * label resource and a 216x88 icon resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class ReferenceWaveformToolbarView : MoreToolsItemControl
    {
        public ReferenceWaveformToolbarView(ReferenceWaveformToolbarViewModel viewModel) : base(viewModel, "Toolbars.ReferenceWaveform.Label", "IconsImages.MoreTools_ReferenceWaveforms_alpha_216x88")
        {

        }
    }
}
