/*
 * Exposes a widget's bounds in root-window coordinates for popup placement. Left and Top each
 * start from the widget's allocation offset when the widget has no Gdk window of its own, because
 * that allocation is then relative to a parent's window. They then convert the point with
 * GetRootCoords. Right and Bottom add the allocated width and height.
 */
using Gtk;
using Velbebex.Services.PopupService;

namespace GarraRio.GTK.Helpers.PopupService;

public class PopupParent : IPopupParent
{
    private readonly Widget parent;

    public PopupParent(Widget parent)
    {
        this.parent = parent;
    }

    public int Left
    {
        get
        {
            int left = 0;
            int top = 0;

            if (!parent.HasWindow)
            {
                left += parent.Allocation.X;
                top += parent.Allocation.Y;
            }

            // Both coordinates are converted but only the horizontal one is kept. Top repeats the
            // same work for the vertical one.
            parent.Window.GetRootCoords(left, top, out left, out top);

            return left;
        }
    }

    /// <summary>
    /// For example, a Left of 200 and a width of 150 give a Right of 350.
    /// </summary>
    public int Right => Left + parent.AllocatedWidth;

    public int Top
    {
        get
        {
            int left = 0;
            int top = 0;

            if (!parent.HasWindow)
            {
                left += parent.Allocation.X;
                top += parent.Allocation.Y;
            }

            parent.Window.GetRootCoords(left, top, out left, out top);

            return top;
        }
    }

    public int Bottom => Top + parent.AllocatedHeight;
}
