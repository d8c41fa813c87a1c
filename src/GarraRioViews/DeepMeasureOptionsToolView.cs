/*
 * Deep-measure options entry: accepts any MoreToolsViewModelBase and pairs it with the DeepMeasure
 * label and a 216x136 icon.
 */
using Velbebex.ViewModels.MoreTools;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class DeepMeasureOptionsToolView : OptionsToolPanelBase
    {
        public DeepMeasureOptionsToolView(MoreToolsViewModelBase vm) : base(vm, "Toolbars.DeepMeasure.Label", "IconsImages.MoreTools_DeepMeasure_alpha_216x136")
        {

        }
    }
}
