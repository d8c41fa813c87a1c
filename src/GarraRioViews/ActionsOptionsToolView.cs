/*
 * Actions entry for the options panel: OptionsToolPanelBase with the Actions label resource and a
 * 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class ActionsOptionsToolView : OptionsToolPanelBase
    {
        public ActionsOptionsToolView(ActionsToolViewModel vm) : base(vm, "Toolbars.Actions.Label", "IconsImages.MoreTools_Actions_alpha_216x136")
        {

        }
    }
}
