using System;
using Cursors = Velbebex.Interfaces.Drawing.Cursors;

namespace GarraRioViews
{
    /// <summary>
    /// Makes the GDK cursor for a <see cref="Cursors"/> value: a value named like a GDK cursor type
    /// (Arrow, Cross, SbHDoubleArrow, ...) gives that cursor; Default and any other value give null,
    /// which shows the parent window's cursor.
    /// </summary>
    public static class CursorFactory
    {
        public static Gdk.Cursor ToGDKCursor(Gdk.Display display, Cursors cursor)
        {
            if (display == null)
            {
                return null;
            }

            string name = cursor.ToString();
            if (name == "Hand")
            {
                name = nameof(Gdk.CursorType.Hand2);
            }

            return Enum.TryParse(name, out Gdk.CursorType type) && Enum.IsDefined(typeof(Gdk.CursorType), type)
                ? new Gdk.Cursor(display, type)
                : null;
        }

        public static Gdk.Cursor CreateCursor(Gdk.Display display, Cursors cursor) => ToGDKCursor(display, cursor);

        public static Gdk.Cursor Converter(Gdk.Display display, Cursors cursor) => ToGDKCursor(display, cursor);

        public static Gdk.Cursor a(Gdk.Display display, Cursors cursor) => ToGDKCursor(display, cursor);
    }
}
