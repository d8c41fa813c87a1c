/*
 * Places a tool window near the lower-right corner of a child widget of its parent window, shows
 * or hides it, and repositions it whenever the parent is resized.
 */
using Gdk;
using Gtk;
using System;
using System.Drawing;
using Action = System.Action;
using Color = System.Drawing.Color;

namespace Velbebex
{
    internal sealed partial class AnchoredPopup : ToolWindowBase
    {
        private void SetVisible(bool isVisible)
        {
            if (isVisible)
            {
                this.ShowAll();
                this.PositionToParent();
            }
            else
            {
                this.Hide();
            }
        }

        private void PositionToParent()
        {
            int px, py;
            this.m_thisParent.GetPosition(out px, out py);

            Gdk.Rectangle WindowRectangle = m_thisParentChildWidget.Allocation;
            // Example: parent at (100,50), child allocated at (10,20) sized 400x300, popup 120x80
            // gives py = 50+20+300-80-6 = 284 and px = 100+10+400-120-45 = 345.
            py += WindowRectangle.Top + WindowRectangle.Height - base.Allocation.Height - 6;
            px += WindowRectangle.Left + WindowRectangle.Width - base.Allocation.Width - 45;

            if (px < 0)
            {
                px = 0;
            }

            if (py < 0)
            {
                py = 0;
            }

            this.Move(px, py);
        }

        protected override bool OnDeleteEvent(Event evnt)
        {
            m_Popup.SetVisible_Idle();
            // Returning true stops GTK's default delete handling, so the window is not destroyed
            // here.
            return true;
        }

        private void OnParentSizeAllocated(object sender, SizeAllocatedArgs e)
        {
            PositionToParent();
        }
    }
}
