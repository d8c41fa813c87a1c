using Gtk;
using Point = Velbebex.Common.Types.Drawing.Point;

namespace GarraRio.GTK.Helpers.Extensions
{
    /// <summary>Where a widget sits inside its window, and points moved by such offsets.</summary>
    public static class PlacementExtensions
    {
        /// <summary>
        /// The widget's top-left corner relative to its top-level window; (0, 0) while the widget
        /// is not realised in one.
        /// </summary>
        public static Point GetPlacementPoint(this Widget widget)
        {
            var toplevel = widget?.Toplevel;
            if (toplevel == null || !widget.IsRealized || !widget.TranslateCoordinates(toplevel, 0, 0, out var x, out var y))
            {
                return Point.Empty;
            }

            return new Point(x, y);
        }

        /// <summary>The point moved by <paramref name="offset"/>; the original is left as it is.</summary>
        public static Point Offset(this Point point, Point offset)
        {
            return new Point(point.X + offset.X, point.Y + offset.Y);
        }
    }
}
