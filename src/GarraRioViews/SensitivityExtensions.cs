using Gtk;

namespace GarraRioViews
{
    internal static class SensitivityExtensions
    {
        /// <summary>
        /// Maps enable and disable onto GTK sensitivity, which also greys out child widgets.
        /// </summary>
        public static void SetEnabled(this Widget w, bool value)
        => w.Sensitive = value;

        public static bool Enabled(this Widget w)
        => w.Sensitive;

        public static void SetSensitive(Widget w, bool value)
        => w.Sensitive = value;

        public static void SetSensitivity(Widget w, bool value)
        => w.Sensitive = value;

        public static void SetVisibility(Widget w, bool value)
        => w.Visible = value;
    }
}
