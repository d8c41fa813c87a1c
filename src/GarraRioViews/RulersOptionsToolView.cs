/*
 * Rulers options entry: accepts any MoreToolsViewModelBase, with the Rulers label resource and a
 * 216x136 icon.
 */
using Velbebex.ViewModels.MoreTools;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class RulersOptionsToolView : OptionsToolPanelBase
    {
        public RulersOptionsToolView(MoreToolsViewModelBase vm) : base(vm, "Toolbars.Rulers.Label", "IconsImages.MoreTools_Ruler_alpha_216x136")
        {

        }
    }
}
