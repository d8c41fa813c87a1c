/*
 * Save toolbar item: passes its SaveDialogToolbarViewModel, the SaveDialog label resource and a
 * 216x88 icon resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class SaveDialogToolbarView : MoreToolsItemControl
    {
        public SaveDialogToolbarView(SaveDialogToolbarViewModel viewModel) : base(viewModel, "Toolbars.SaveDialog.Label", "IconsImages.MoreTools_Save_alpha_216x88")
        {

        }
    }
}
