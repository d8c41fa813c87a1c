/*
 * Deep-measure tools-panel entry: accepts any MoreToolsViewModelBase, with the DeepMeasure label
 * and a 216x88 icon.
 */
using GarraRio.GTK.MoreTools.ToolsPanel;
using Velbebex.ViewModels.MoreTools;

namespace GarraRioViews
{
    internal sealed class DeepMeasureToolsPanelView : ToolsPanelViewBase
    {
        public DeepMeasureToolsPanelView(MoreToolsViewModelBase vm) : base(vm, "Toolbars.DeepMeasure.Label", "IconsImages.MoreTools_DeepMeasure_alpha_216x88")
        {

        }
    }
}
