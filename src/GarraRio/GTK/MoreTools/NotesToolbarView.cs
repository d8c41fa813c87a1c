/*
 * Notes toolbar item: passes its NotesToolbarViewModel, the notes label resource and a 216x88 icon
 * resource to MoreToolsItemControl.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.GTK.MoreTools
{
    public class NotesToolbarView : MoreToolsItemControl
    {
        public NotesToolbarView(NotesToolbarViewModel viewModel) : base(viewModel, "Toolbars.Notes.Label", "IconsImages.MoreTools_Notes_alpha_216x88")
        {

        }
    }
}
