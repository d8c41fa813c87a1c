/*
 * Notes entry for the options panel: OptionsToolPanelBase with the Notes label resource and a
 * 216x136 icon resource.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRioViews
{
    internal sealed class NotesOptionsToolView : OptionsToolPanelBase
    {
        public NotesOptionsToolView(NotesToolViewModel vm) : base(vm, "Toolbars.Notes.Label", "IconsImages.MoreTools_Notes_alpha_216x136")
        {

        }
    }
}
