/*
 * Default-setup entry for the options panel: OptionsToolPanelBase with the DefaultSetup label
 * resource and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class DefaultSetupOptionsToolView : OptionsToolPanelBase
    {
        public DefaultSetupOptionsToolView(DefaultSetupToolViewModel vm) : base(vm, "Toolbars.DefaultSetup.Label", "IconsImages.MoreTools_DefaultSetup_alpha_216x136")
        {

        }
    }
}
