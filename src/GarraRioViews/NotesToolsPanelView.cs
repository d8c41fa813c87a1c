/*
 * Notes entry for the tools panel: ToolsPanelViewBase with the Notes label resource and a 216x88
 * icon.
 */
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRioViews
{
    internal sealed class NotesToolsPanelView : GarraRio.GTK.MoreTools.ToolsPanel.ToolsPanelViewBase
    {
        public NotesToolsPanelView(NotesToolsPanelViewModel vm) : base(vm, "Toolbars.Notes.Label", "IconsImages.MoreTools_Notes_alpha_216x88")
        {

        }
    }
}
