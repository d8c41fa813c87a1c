/*
 * Shortcuts that set or read a GTK widget's Sensitive, Visible and Opacity properties.
 */
using Gtk;

namespace GarraRioViews
{
    internal static class SensitivityExtensions
    {
        public static void SetEnabled(this Widget w, bool value)
        => w.Sensitive = value;

        public static bool Enabled(this Widget w)
        => w.Sensitive;

        /// <summary>
        /// Unlike SetEnabled, this and the next two are not extension methods and are called
        /// through the class name.
        /// </summary>
        public static void SetSensitive(Widget w, bool value)
        => w.Sensitive = value;

        public static void SetSensitivity(Widget w, bool value)
        => w.Sensitive = value;

        public static void SetVisibility(Widget w, bool value)
        => w.Visible = value;

        /// <summary>
        /// Shows a widget at full strength when enabled and faded when not.
        /// </summary>
        public static void SetOpacity(this Widget w, bool enabled)
        => w.Opacity = enabled ? 1.0 : 0.5;
    }
}
