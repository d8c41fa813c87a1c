/*
 * Open toolbar item: accepts any OpenFileViewModelBase and passes it, with the open-menu label and
 * icon resources, to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools;

namespace GarraRio.GTK.MoreTools
{
    public class OpenDialogToolbarView : MoreToolsItemControl
    {
        public OpenDialogToolbarView(OpenFileViewModelBase viewModel) : base(viewModel, "Toolbars.OpenMenuLabel", "IconsImages.MoreTools_Open_alpha_216x88")
        {

        }

    }
}
