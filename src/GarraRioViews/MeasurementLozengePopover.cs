/*
 * Popover attached to a measurement lozenge. A button release that lands inside the lozenge's
 * on-screen area toggles the lozenge, and the release is then always passed to the base popover.
 * The hit test converts the lozenge's bounds to screen coordinates and compares them with the
 * event's root coordinates.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Measurements;
using GarraRio.GTK.Helpers.Theme;
using Gtk;
using Gdk;

namespace GarraRioViews
{
    internal sealed class MeasurementLozengePopover : ThemedPopover
    {        
        public MeasurementLozengePopover(MeasurementLozengeView mlv) : base(mlv)
        {
        }

        protected override bool OnButtonReleaseEvent(EventButton ev)
        {
            if (RelativeTo is MeasurementLozengeView mlv && IsPointInsideWidget(mlv, (int)ev.XRoot, (int)ev.YRoot))
                mlv.Toggle();

            return base.OnButtonReleaseEvent(ev);
        }

        private static bool IsPointInsideWidget(Gtk.Widget widget, int x, int y)
        {
            // The widget's offset in its toplevel plus the toplevel's screen origin gives its
            // screen position. For example, an offset of (20,30) in a window at (100,200) places
            // an 80 by 24 widget's box at (120,230).
            widget.TranslateCoordinates(widget.Toplevel, 0, 0, out var widgetX, out var widgetY);
            var allocation = widget.Allocation;
            widget.Toplevel.Window.GetOrigin(out var originX, out var originY);
            var bounds = new Gdk.Rectangle(originX + widgetX, originY + widgetY, allocation.Width, allocation.Height);
            return bounds.Contains(x, y);
        }
    }
}
