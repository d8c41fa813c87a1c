/*
 * Shows advanced trigger types as icon-and-name rows in a selector backed by advState, passes the
 * chosen row index to a selection handler, and hosts a replaceable sub-GUI widget for the chosen
 * type. SetSelectionHandler stores the handler and attaches the selection event, so rows are
 * forwarded only after it has been called. When the pointer enters the visible panel, the handler
 * is asked to refresh its trigger types. PopulateAdvTriggerTypes rebuilds the rows only when the
 * list of types differs from the one already shown.
 */
using System.Linq;

namespace Velbebex
{
    internal partial class AdvancedTriggerPanel : ToolWindowBase, IMenuProvider
    {
        public void SetSelectionHandler(ITriggerTypeSelectionHandler triggerTypesViewModel)
        {
            triggerTypes = triggerTypesViewModel;
            advModeCombobox.Selection.Changed += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, System.EventArgs e)
        {
            Gtk.TreeIter iter;
            if (!advModeCombobox.Selection.GetSelected(out iter))
                return;

            // The first index of the first selected path is the row's position, which matches the
            // order in which PopulateAdvTriggerTypes appended the types.
            int index = advModeCombobox.Selection.GetSelectedRows()[0].Indices[0];
            triggerTypes.SelectTriggerType(index);
        }

        protected override bool OnEnterNotifyEvent(Gdk.EventCrossing evnt)
        {
            // The refresh runs only when a handler has been set and the panel is showing.
            if (!(this.triggerTypes is null) && this.Visible)
                this.triggerTypes.UpdateTriggerTypes();
            return base.OnEnterNotifyEvent(evnt);
        }

        public void Close()
        {
            Hide();
        }

        public void SetTriggerType(int typeIndex)
        {
        }

        public void ReplaceSubGui(object gui)
        {
            // Children is read again on each pass, and the front child is removed, destroyed and
            // disposed until none remain.
            while (subGuiDisplay.Children.Length != 0)
            {
                var child = subGuiDisplay.Children[0];
                subGuiDisplay.Remove(child);
                child.Destroy();
                child.Dispose();
            }

            // A null or non-widget argument leaves the display empty after the clearing above.
            if (!(gui is Gtk.Widget guiWidget))
                return;

            subGuiDisplay.PackStart(guiWidget, false, false, (uint)Constants.GetInt32(11));
            subGuiDisplay.ShowAll();
        }

        public void PopulateAdvTriggerTypes(System.Collections.Generic.List<Velbebex.GarraRio.DeviceConfiguration.Adapters.TriggerAdapters.AdvancedTriggerType> triggerTypes, ChannelReferenceSet triggerNames, System.Collections.Generic.Dictionary<Velbebex.GarraRio.DeviceConfiguration.Adapters.TriggerAdapters.AdvancedTriggerType, System.Drawing.Image> images)
        {
            // SequenceEqual compares the types element by element in order, so the same types in a
            // new order still cause a rebuild. The caller's list object is kept by reference.
            if (advTriggerTypes is null || !advTriggerTypes.SequenceEqual(triggerTypes))
                advTriggerTypes = triggerTypes;
            else
                return;

            advState.Clear();

            for (var i = 0x0; i < triggerTypes.Count; i++)
            {
                string triggerName = triggerNames.GetResource(triggerTypes[i]);
                // The images dictionary needs an entry for every type in the list, or the indexer
                // throws KeyNotFoundException.
                advState.AppendValues(ImageConverter.ToPixbuf(images[triggerTypes[i]]), triggerName);
            }

            advModeCombobox.ShowAll();
        }

        public void SuspendControlStateUpdates()
        {
        }

        public void ResumeControlStateUpdates()
        {
        }
    }
}
