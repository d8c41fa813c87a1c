/*
 * Annotations entry for the tools panel with a 216x88 icon. Its beta icon is taken from vm.IsBeta
 * once, at construction.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class AnnotationsToolsPanelView : ToolsPanelViewBase
    {
        public AnnotationsToolsPanelView(AnnotationsToolsPanelViewModel vm) : base(vm, "Toolbars.Annotations.Label", "IconsImages.MoreTools_WaveformAnnotations_alpha_216x88")
        {
            this.BetaIconVisible = vm.IsBeta;
        }

    }
}
