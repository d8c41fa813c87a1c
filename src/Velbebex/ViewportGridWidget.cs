/*
 * A Gtk vertical box that serves as the viewport grid view, stacking each added viewport widget
 * below the previous one. Layout, cursor and docking calls are accepted through the interface
 * without changing the box. Of the gridline calls, only the orientation is recorded. Disposal
 * destroys the widget once and then defers to the base class.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using Gtk;
using Velbebex.GarraRio.ViewportGrid;

#endregion

namespace Velbebex
{
    /// <summary>Grid widget panel for containing viewports</summary>
    internal sealed class ViewportGridWidget : 
		Gtk.VBox,
		IViewportGridView,
		IDisposable
    {
    	public event EventHandler ParentFormMove;

		public event System.Action Layout;

		public GridlineOrientation GridlineIndicatorOrientation { get; private set; }
    	
        /// <inheritdoc/>
        public int GridlineWidth
        {
            // A fixed width of 3 is reported regardless of layout.
            get { return 3; }
        }
        
        /// <inheritdoc/>
        public DockStyle Dock
        {
            set { }
        }
        
        /// <inheritdoc/>
        public void SetCursor(CursorType cursor)
        {
        }
        
        /// <inheritdoc/>
        public void SuspendGridLayout()
        {
        }
        
        /// <inheritdoc/>
        public void ResumeGridLayout()
        {
        }
        
        /// <inheritdoc/>
        public void PerformGridLayout()
        {
        }
        
        /// <inheritdoc/>
        public void AddViewport(object control)
        {
            // The control must be a Gtk.Widget, or the cast throws InvalidCastException; ShowAll
            // then makes the newly packed child and its descendants visible, since Gtk widgets
            // start hidden.
            Add((Widget)control);
            ShowAll();
        }
        
        /// <inheritdoc/>
        public void RemoveViewport(object control)
        {
            // Same cast rule as AddViewport; the widget is taken out of the box but is not
            // destroyed here.
            Remove((Widget)control);
        }
        
        /// <inheritdoc/>
        public void HideGridlineIndicator()
        {
        }
        
        /// <inheritdoc/>
        public void ShowGridlineIndicator(GridlineOrientation orientation, int position)
        {
            // The orientation is stored for the property before the position is applied.
            GridlineIndicatorOrientation = orientation;
            SetGridlineIndicatorPosition(position);
        }
        
        /// <inheritdoc/>
        public void SetGridlineIndicatorPosition(int position)
        {
        }

        /// <summary>Checks whether this instance is disposed</summary>
        public bool IsDisposed
        {
            get { return disposed; }
            private set { disposed = value; }
        }
        
        /// <summary>Disposes resources</summary>
        public override void Dispose()
        {
            // The flag makes Destroy run at most once, even if Dispose is called repeatedly;
            // base.Dispose still runs on every call.
            if (!IsDisposed)
            {
                IsDisposed = true;
                Destroy();
            }

            base.Dispose();
        }

        /// <summary>
        /// Routes the interface's Visible to the Gtk widget's own Visible property.
        /// </summary>
        bool IViewportGridView.Visible
        {
	        get { return base.Visible; }
	        set { base.Visible = value; }
        }

        private bool disposed;
    }
}
