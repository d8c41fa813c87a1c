/*
 * Hosts a GTK drawing area that paints thumbnails and passes input to a thumbnail controller.
 * Redraw and update callbacks sit in multicast delegate fields that are changed with
 * compare-and-swap loops, so threads can add and remove them without a lock. A size allocation
 * stores the panel size, marks the panel as drawn and raises DoUpdate. Expose events then paint
 * through DrawThumbnails using that stored size.
 */
using System;
using System.Drawing;
using System.Threading;
using Gtk;
using Action = System.Action;

namespace Velbebex
{
    internal sealed partial class ThumbnailPanel : DrawingArea, IThumbnailView, IDisposable
    {
        public void AddRedrawListener( Action c)
        {
            // Each pass tries to swap in the combined delegate, and it retries if another thread
            // changed the field in the meantime.
            Action d = redrawListeners;
            while ( true )
            {
                Action p = d;
                // CompareExchange returns the value it found. When that equals the snapshot p, the
                // swap took effect; otherwise d holds the newer list for the next try.
                if ( (d = Interlocked.CompareExchange<Action>( ref redrawListeners, (Action)Delegate.Combine(p, c), p)) == p)
                return;
            }
        }
        
        public void RemoveRedrawListener( Action c)
        {
            Action d = redrawListeners;
            while ( true )
            {
                Action p = d;
                // If c is not in the list, Delegate.Remove returns p itself, so the swap succeeds
                // with no change and the loop ends.
                if ( (d = Interlocked.CompareExchange<Action>( ref redrawListeners, (Action)Delegate.Remove(p, c), p)) == p)
                 return;
            }
        }
        
        public void AddUpdateListener( Action<bool> c)
        {
            Action<bool> d = updateListeners;
            while ( true )
            {
                Action<bool> p = d;
                if ( (d = Interlocked.CompareExchange<Action<bool>>( ref updateListeners, (Action<bool>)Delegate.Combine(p, c), p)) == p)
                return;
            }
        }
        
        public void RemoveUpdateListener( Action<bool> c)
        {
            Action<bool> d = updateListeners;
            while ( true )
            {
                Action<bool> p = d;
                if ( (d = Interlocked.CompareExchange<Action<bool>>( ref updateListeners, (Action<bool>)Delegate.Remove(p, c), p)) == p)
                 return;
            }
        }
        
        public bool IsActive() => isActive;
        
        private void SetActive( bool c)
        {
            isActive = c;
        }

        public Rectangle? ParentBounds { get; private set; }

        public event Action<bool> DoUpdate;

        bool IThumbnailView.Visible { get { return isVisible; } set { } }

        public Rectangle Bounds { get; private set; }

        public override void Dispose()
        {
            // Reading into a local means a concurrent removal cannot null the field between the
            // check and the call.
            Action handler = redrawListeners;
            if (handler != null)
            {
                handler();
            }
            if (IsActive())
            {
                SetActive(false);
            }

            Destroy();
            base.Dispose();
        }

        public void ZoomToFit()
        {
            aThumbnailGenerator.ZoomFull();
        }

        public bool NeedsPlacing { set; private get; }

        public bool HasDrawn { get; set; }

        public Size ThumbPanelSize { get; private set; }

        public void Refresh()
        {
            QueueDraw();
        }

        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            ThumbPanelSize = new Size(allocation.Size.Width, allocation.Size.Height);
            HasDrawn = true;
            if (DoUpdate != null)
            {
                DoUpdate(true);
            }
            base.OnSizeAllocated(allocation);
        }

        protected override bool OnExposeEvent(Gdk.EventExpose evnt)
        {
            ImageConverter.RenderExpose(evnt, new Action<Graphics>(DrawThumbnails), true);
            return base.OnExposeEvent(evnt);
        }

        protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
        {
            thumbnailController.OnMouseUp(ref lastMouseEvent);
            return base.OnButtonReleaseEvent(evnt);
        }

        private void DrawThumbnails(Graphics graphics)
        {
            // Painting uses the size stored by OnSizeAllocated, which is zero by zero before the
            // first allocation.
            thumbnailController.OnPaint(graphics, ThumbPanelSize.Width, ThumbPanelSize.Height);
        }
    }
}
