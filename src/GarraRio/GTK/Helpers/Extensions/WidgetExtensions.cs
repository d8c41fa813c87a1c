using Gtk;
using Window = Gtk.Window;

namespace GarraRio.GTK.Helpers.Extensions
{
    /// <summary>
    /// Small helpers on any GTK widget: detaching from its parent, hiding or showing it together
    /// with "show all", and finding its window.
    /// </summary>
    public static class WidgetExtensions
    {
        /// <summary>Takes the widget out of its parent container, if it has one.</summary>
        public static void SafeRemove(this Widget widget)
        {
            if (widget?.Parent is Container parent)
            {
                parent.Remove(widget);
            }
        }

        /// <summary>Hides the widget and keeps a later ShowAll of a parent from showing it again.</summary>
        public static void HideAndDisableShowAll(this Widget widget)
        {
            widget.NoShowAll = true;
            widget.Hide();
        }

        /// <summary>Lets ShowAll reach the widget again and shows it with all its children.</summary>
        public static void ShowAndEnableShowAll(this Widget widget)
        {
            widget.NoShowAll = false;
            widget.ShowAll();
        }

        /// <summary>The top-level GTK window holding the widget, or null while it is in none.</summary>
        public static Window GetGtkWindow(this Widget widget)
        {
            return widget?.Toplevel as Window;
        }
    }
}
