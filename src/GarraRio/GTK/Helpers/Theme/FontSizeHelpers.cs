using Gtk;

namespace GarraRio.GTK.Helpers.Theme
{
    /// <summary>
    /// A collection of helper methods related to font sizes in Gtk
    /// </summary>
    public static class FontSizeHelpers
    {
        /// <summary>
        /// Converts the given Gtk font size (pixels) to a font size in points.
        /// </summary>
        /// <param name="pixels">Input font size in pixels</param>
        /// <returns>Return font size in points</returns>
        /// <remarks>Gtk use font size in pixels in CSS but QML uses points </remarks>
        public static double PixelsToPoints(double pixels)
        {
            // Linear map: 16 pixels gives 16 * 0.57 + 0.085, which is 9.205 points.
            return (pixels * 0.57) + .085;
        }

        /// <summary>
        /// Adjusts the given font size according to the provided Gtk version
        /// </summary>
        /// <param name="fontSize">Input font size to be adjusted</param>
        /// <param name="activeVersion">Gtk version to be used in adjustment</param>
        /// <returns>Adjusted font size</returns>
        /// <remarks>
        /// There is a small different in how the Gtk version used in PSV is being interpreted by CSS and QML
        /// The version used in this PSV only applies to CSS
        /// Setting the font size to min 16px seems to work in Gtk 3.20 and below
        /// Setting the font size to min 15px seems to work in Gtk 3.22 and up
        /// However, there are other parallel factors that need to be always taken care of even within Gtk 3.22 and up; 
        /// for example, the default OS scaling setting factors.
        /// Checking against these versions helps us on manually overriding the default diversion.
        /// </remarks>
        public static double AdjustFontSize(double fontSize, GtkVersion? activeVersion)
        {
            // With no version, or with a version above 3.20, the size only drops by one, so 16
            // becomes 15.
            if (activeVersion != null && activeVersion <= new GtkVersion(3, 20))
                return PixelsToPoints(fontSize);
            return fontSize - 1;
        }
    }

    /// <summary>
    /// Orders versions by major, then minor, then revision.
    /// </summary>
    public struct GtkVersion : System.IComparable<GtkVersion>
    {
        public readonly uint Major;
        public readonly uint Minor;
        public readonly uint? Revision;

        public GtkVersion(uint major, uint minor, uint? revision = null)
        {
            this.Major = major;
            this.Minor = minor;
            this.Revision = revision;
        }

        public static GtkVersion GetCurrentGtkVersion()
        {
            return new GtkVersion(Gtk.Global.MajorVersion, Gtk.Global.MinorVersion, Gtk.Global.MicroVersion);
        }

        public int CompareTo(GtkVersion other)
        {
            if (this.Major > other.Major)
                return 1;
            if (this.Major < other.Major)
                return -1;

            if (this.Minor > other.Minor)
                return 1;
            if (this.Minor < other.Minor)
                return -1;

            // A missing revision on either side compares as equal, so (3, 20) equals (3, 20, 5),
            // and "<= (3, 20)" matches every 3.20.x release.
            if (!this.Revision.HasValue || !other.Revision.HasValue)
                return 0;

            if (this.Revision > other.Revision)
                return 1;
            if (this.Revision < other.Revision)
                return -1;

            return 0;
        }

        public static bool operator<(GtkVersion v1, GtkVersion v2)
        {
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator>(GtkVersion v1, GtkVersion v2)
        {
            return v1.CompareTo(v2) > 0;
        }

        public static bool operator<=(GtkVersion v1, GtkVersion v2)
        {
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator>=(GtkVersion v1, GtkVersion v2)
        {
            return v1.CompareTo(v2) >= 0;
        }

        public static bool operator==(GtkVersion v1, GtkVersion v2)
        {
            return v1.CompareTo(v2) == 0;
        }

        public static bool operator!=(GtkVersion v1, GtkVersion v2)
        {
            return v1.CompareTo(v2) != 0;
        }

        public override bool Equals(object obj)
        {
            return obj is GtkVersion && this == (GtkVersion)obj;
        }

        /// <summary>
        /// Versions made equal by a missing revision can still hash differently, for example (3,
        /// 20) and (3, 20, 5).
        /// </summary>
        public override int GetHashCode()
        {
            return ((int)(this.Major * 10000) + (int)((this.Minor * 100)) + (int)(this.Revision.HasValue ? this.Revision.Value : 0));
        }

        public override string ToString()
        {
            // Prints "(3, 20)" when the revision is missing and "(3, 20, 5)" when it is set.
            string revision = this.Revision.HasValue ? $", {this.Revision.Value}" : string.Empty;
            return $"({this.Major}, {this.Minor}{revision})";
        }
    }
}
