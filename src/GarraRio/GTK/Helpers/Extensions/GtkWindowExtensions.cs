/*
 * Reads and sets a GTK window's position under a chosen gravity, reads the pointer position
 * relative to the window, and derives the title-bar height from two position readings. GetLocation
 * and MoveTo each apply the requested gravity for a single call and then put the window's own
 * gravity back, so the window keeps its setting. GetDecoratorHeight builds on GetLocation. A null
 * window yields an empty point, zero, or no action.
 */
using System.Runtime.CompilerServices;
using Velbebex.Common.Types.Drawing;
using Gtk;
using Gdk;
using Point = Velbebex.Common.Types.Drawing.Point;
using Window = Gtk.Window;
using Device = Gdk.Device;

namespace GarraRio.GTK.Helpers.Extensions;

public static class GtkWindowExtensions
{
    public static Point GetLocation(this Window? window, Gravity gravity = Gravity.NorthWest)
    {
        if (window is null)
        {
            return Point.Empty;
        }

        // The current gravity is saved because GetPosition reports coordinates according to it,
        // and it is restored after the read.
        Gravity gravityCache = window.Gravity;

        window.Gravity = gravity;

        window.GetPosition(out int x, out int y);

        window.Gravity = gravityCache;

        return new Point(x, y);
    }
    
    public static Point GetPointerLocation(this Window? window)
    {
        if (window is null)
        {
            return Point.Empty;
        }

        Device pointerDevice = window.Display.DeviceManager.ClientPointer;

        // The coordinates are relative to the window's Gdk window, and the modifier state is
        // discarded.
        window.Window.GetDevicePosition(pointerDevice, out int x, out int y, out _);

        return new Point(x, y);
    }

    public static int GetDecoratorHeight(this Window? window)
    {
        if (window is null)
        {
            return 0;
        }

        // Static gravity gives the client area's position and NorthWest gives the frame's corner.
        // For example, a client Y of 130 minus a frame Y of 100 gives a decorator height of 30.
        Point clientPos = window.GetLocation(Gravity.Static);
        Point shellPos = window.GetLocation(Gravity.NorthWest);

        return clientPos.Y - shellPos.Y;
    }

    public static void MoveTo(this Window? window, int newX, int newY, Gravity gravity = Gravity.NorthWest)
    {
        if (window is null)
        {
            return;
        }

        Gravity gravityCache = window.Gravity;

        // The gravity decides which point of the window lands on newX and newY, and it applies
        // only to this Move call.
        window.Gravity = gravity;

        window.Move(newX, newY);

        window.Gravity = gravityCache;
    }
}
