/*
 * Rulers toolbar item: accepts any MoreToolsViewModelBase and pairs it with the rulers label and
 * icon resources.
 */
using Velbebex.ViewModels.MoreTools;

namespace GarraRio.GTK.MoreTools
{
    public class RulersToolbarView : MoreToolsItemControl
    {
        public RulersToolbarView(MoreToolsViewModelBase vm) : base(vm, "Toolbars.Rulers.Label", "IconsImages.MoreTools_Ruler_alpha_216x88")
        {

        }
    }
}
