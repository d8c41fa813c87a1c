/*
 * Auto-setup entry for the options panel: OptionsToolPanelBase with the AutoSetup label resource
 * and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class AutoSetupOptionsToolView : OptionsToolPanelBase
    {
        public AutoSetupOptionsToolView(AutoSetupToolViewModel vm) : base(vm, "Toolbars.AutoSetup.Label", "IconsImages.MoreTools_AutoSetup_alpha_216x136")
        {

        }

    }
}
