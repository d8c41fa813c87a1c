/*
 * Reference-waveforms entry for the options panel: OptionsToolPanelBase with the ReferenceWaveform
 * label resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class ReferenceWaveformsOptionsToolView : OptionsToolPanelBase
    {
        public ReferenceWaveformsOptionsToolView(ReferenceWaveformsToolViewModel vm) : base(vm, "Toolbars.ReferenceWaveform.Label", "IconsImages.MoreTools_ReferenceWaveforms_alpha_216x136")
        {

        }
    }
}
