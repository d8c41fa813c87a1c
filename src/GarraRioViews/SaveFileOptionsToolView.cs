/*
 * Save-file entry for the options panel: OptionsToolPanelBase with the SaveDialog label resource
 * and a 216x136 icon resource.
 */
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class SaveFileOptionsToolView : OptionsToolPanelBase
    {
        public SaveFileOptionsToolView(SaveFileToolViewModel vm) : base(vm, "Toolbars.SaveDialog.Label", "IconsImages.MoreTools_Save_alpha_216x136")
        {

        }
    }
}
