/*
 * Wraps a GTK window, stored at construction, behind IWindowHost.
 */
using Gtk;
using System.Drawing;
using Color = System.Drawing.Color;

namespace Velbebex
{
    internal sealed partial class WindowHost : IWindowHost
    {
        public WindowHost(Window win)
        {
            m_win = win;
        }
    }
}
