/*
 * Hosts viewport children inside a Gtk vertical box. AddTabPage packs a child's GUI widget into
 * the box, records the child in a list, shows the widgets and then raises Enter, and RemoveTabPage
 * takes the widget out of the box and the child out of the list. Entered, Top, Left and Size are
 * plain stored values that callers read and write.
 */
using System;
using System.Collections.Generic;

namespace Velbebex
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    internal sealed class ViewportTabControl : Gtk.VBox, IViewportTabHost, IDisposable
    {
        /// <summary>
        /// Tracks the children whose widgets are packed into the box, in insertion order.
        /// AddTabPage and RemoveTabPage change the box and this list together so the two stay in
        /// step. The list allows duplicates, and removal drops only the first match, or does
        /// nothing if the child is absent.
        /// </summary>
        private readonly List<IViewportChild> viewportChildren = new List<IViewportChild>();

        /// <summary>
        /// Set and read only through Entered; nothing in this class changes it.
        /// </summary>
        private bool entered;

        private int top;

        private int left;

        private Size size;

        private bool firstViewportMaximized;

        private IEnumerable<IViewportChild> viewportChildrenOrdered;

        public event DragEventHandler DragEnter;

        public event DragEventHandler DragOver;

        public event DragEventHandler DragDrop;

        public event MouseEventHandler MouseDown;

        public event EventHandler Enter;

        public event MouseEventHandler TabControlMouseMove;

        public event MouseEventHandler TabControlMouseUp;

        public event MouseEventHandler TabControlMouseDown;

        public event KeyEventHandler TabControlKeyUp;

        public bool Entered
        {
            get => this.entered;
            set => this.entered = value;
        }

        public int Top
        {
            get => this.top;
            set => this.top = value;
        }

        public int Left
        {
            get => this.left;
            set => this.left = value;
        }

        public Size Size
        {
            get => this.size;
            set => this.size = value;
        }

        public bool FirstViewportMaximized
        {
            get => this.firstViewportMaximized;
            private set => this.firstViewportMaximized = value;
        }

        public void SetFirstViewportMaximized(IViewportChild viewportChild, bool maximised, int viewportChildCount)
        {
        }

        public void AddTabPage(IViewportChild viewportChild)
        {
            // The widget joins the box first, so the ShowAll call below reaches it.
            this.Add(viewportChild.ViewportChildGui);
            this.viewportChildren.Add(viewportChild);
            // ShowAll makes the box and every widget inside it visible, including ones hidden
            // earlier, not just the widget added here.
            this.ShowAll();
            // Enter is raised with null sender and args, and only when a handler is attached.
            // Handlers must not rely on either
            // argument.
            this.Enter?.Invoke(null, null);
        }

        public void RemoveTabPage(IViewportChild viewportChild)
        {
            // Undoes the two bookkeeping steps of AddTabPage in the same order: widget first, then
            // list entry.
            this.Remove(viewportChild.ViewportChildGui);
            this.viewportChildren.Remove(viewportChild);
        }

        public void EnableTabControl(bool enabled)
        {
        }

        public IEnumerable<IViewportChild> ViewportChildenOrdered
        {
            get => this.viewportChildrenOrdered;
            private set => this.viewportChildrenOrdered = value;
        }

        public void ShowPopupViewsMenu(Point point)
        {
        }

        public void ShowPopupViewsMenuWithoutMoveView(Point point)
        {
        }

        public Point ScreenPointToViewportPoint(Point point)
        {
            return new Point();
        }

        public int GetTabPageIndex(IViewportChild viewportChild)
        {
            return default(int);
        }

        public Rectangle[] GetTabRects()
        {
            Rectangle[] rs = new Rectangle[default(int)];
            return rs;
        }

        public Point GetMouseLocation()
        {
            return new Point();
        }

        public void RearrangeViews(int movingIndex, int targetIndex)
        {
        }

        public IViewportChild LocateViewportChild(Point point)
        {
            return null;
        }

        public void DoDrag(object dragData, DragDropEffects dragDropEffects)
        {
        }

        public void SelectTabPage(IViewportChild viewportChild)
        {
        }

        public void Refresh()
        {
        }
    }
}
