using Gtk;

namespace GarraRio.GTK.Controls
{
    /// <summary>Shows or hides a widget so that a parent's ShowAll keeps it as set.</summary>
    public static class WidgetVisibilityExtensions
    {
        public static void SetWidgetVisibility(this Widget widget, bool visible)
        {
            if (widget == null) return;
            widget.NoShowAll = !visible;
            if (visible)
            {
                widget.ShowAll();
            }
            else
            {
                widget.Hide();
            }
        }
    }
}
