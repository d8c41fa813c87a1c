/*
 * Connects GTK input on a VBox to a drawing context: scroll, button-release, enter and motion
 * events become PointerPosition values passed to m_Context, while m_GraphicObject supplies the
 * drawing surface, its size and redraws. Motion is coalesced through an idle callback so the
 * context receives the latest pointer position rather than every event. Dispose releases the
 * graphic object and destroys the widget once.
 */
using System;
using System.Drawing;
using Gtk;
using Action = System.Action;
using Point = System.Drawing.Point;

namespace Velbebex
{
    internal sealed partial class DrawingCanvas : VBox, IDrawingCanvas, IPointerSource, IDisposable
    {
        public IObjectSelector GetObjectSelector()
        {
            return m_Context;
        }

        public BusyFormMode GetPointSelector()
        {
            return m_Controller;
        }
        
        private void OnScroll(object sender, ScrollEventArgs e)
        {
            Gdk.ScrollDirection direction = e.Event.Direction;

            // Up scrolls pass +20 and down scrolls -20 to MouseScroll; left, right and any other
            // direction are ignored.
            switch (direction)
            {
                case Gdk.ScrollDirection.Up:
                {
                    this.m_Context.MouseScroll(new PointerPosition(EventArgsConverter.ToPointerEvent(e)), Convert.ToInt32(20));
                    return;
                }

                case Gdk.ScrollDirection.Down:
                {
                    this.m_Context.MouseScroll(new PointerPosition(EventArgsConverter.ToPointerEvent(e)), Convert.ToInt32(-20));
                    return;
                }

                case Gdk.ScrollDirection.Left:
                {
                    return;
                }
                    
                case Gdk.ScrollDirection.Right:
                {
                    return;
                }
                    
            }
        }

        private void OnButtonRelease(object sender, ButtonReleaseEventArgs e)
        {            
            // Each release is reported twice, first to the left-button handler and then to the
            // general handler with the sender, each with its own PointerPosition built from the
            // same event.
            this.m_Context.LeftButtonUpHandler(new PointerPosition(EventArgsConverter.ToPointerEvent(e)));
            this.m_Context.ButtonUpHandler(sender, new PointerPosition(EventArgsConverter.ToPointerEvent(e)));
        }

        private void OnMotionNotify(object sender, MotionNotifyEventArgs e)
        {
            // Only the newest position is kept; a later motion event before the idle callback runs
            // overwrites this one.
            m_Point_Mn_e = new PointerPosition(EventArgsConverter.ToPointerEvent(e));
            // One idle callback is queued per motion event; the first to run delivers the stored
            // position and clears it, so the others find null and do nothing.
            GLib.Idle.Add(idle_waveform);
        }

        private void OnEnterNotify(object sender, EnterNotifyEventArgs e)
        {
            this.m_Context.MouseEnterHandler();
        }

        private void OnExposeEvent(object sender, SizeAllocatedArgs e)
        {
            // Reports the graphic object's current size, not a size read from the event arguments.
            this.m_Context.DrawingSurfaceSizeChangedHandler(m_GraphicObject.Size);
        }

        public IBackBufferSource GraphicObjectSelectable
        {
            get
            {
                return this.m_GraphicObject;
            }
        }

        public void CopyBackBuffer()
        {
            ((Widget)m_GraphicObject).QueueDraw();
        }

        public void ShowPopupViewsMenu(Point point)
        {
            ((Widget)this.m_popupViewController).ShowAll();
            this.m_popupViewController.Popup();
        }

        public void SetFocus()
        {
        }

        public DeviceSettings DrawingSurface
        {
            get
            {
                return this.m_GraphicObject;
            }
        }

        public Point PointToScreen(Point p)
        {
            int px, py, xOut, yOut;
            // The result is the pointer's current position relative to this widget, offset by the
            // parent window's position.
            this.GetPointer(out xOut, out yOut);
            this.ParentWindow.GetPosition(out px, out py);
            return new Point(px + xOut, py + yOut);
        }

        public Rectangle Bounds
        {
            get
            {
                return new Rectangle(0, 0, this.m_GraphicObject.Size.Width,this.m_GraphicObject.Size.Height);
            }
        }

        public bool IsDisposed
        {
            get
            {
                return m_IsDispose;
            }
            private set
            {
                m_IsDispose = value;
            }
        }

        public override void Dispose()
        {
            // The guard makes the graphic object disposal and Destroy happen only on the first
            // call, while base.Dispose runs on every call.
            if (!this.IsDisposed)
            {
                IsDisposed = true;
                ((GLib.Object)this.m_GraphicObject).Dispose();
                this.Destroy();
            }
            base.Dispose();
        }
        
        private bool idle_waveform()
        {
            PointerPosition p = null;
            if (m_Point_Mn_e != null)
            {
                p = m_Point_Mn_e;
                m_Point_Mn_e = null;
                this.m_Context.MouseMoveHandler(p);
            }
            // Returning false removes the idle source after this single run.
            return false;
        }
    }
}
