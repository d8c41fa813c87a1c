/*
 * Annotations entry for the options panel with a 216x136 icon. The beta icon follows vm.IsBeta,
 * which is read only once, at construction.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;
using Velbebex.ViewModels;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class AnnotationsOptionsToolView : OptionsToolPanelBase
    {
        public AnnotationsOptionsToolView(AnnotationsToolViewModel vm) : base(vm, "Toolbars.Annotations.Label", "IconsImages.MoreTools_WaveformAnnotations_alpha_216x136")
        {
            this.BetaIconVisible = vm.IsBeta;
        }

    }
}
