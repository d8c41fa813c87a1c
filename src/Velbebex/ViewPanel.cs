/*
 * Presents a Gtk vertical box through the IPanel members. Text maps onto the widget Name, Size
 * reads the current allocation, and PointToScreen returns its input unchanged.
 */
using System;
using Gtk;

namespace Velbebex
{

    public class ViewPanel : VBox, IPanel, IDisposable
    {

        public event EventHandler Enter;

        public ViewPanel()
        {


        }

        public string Text
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;

            }
        }


        public void Select() { }

        public new System.Drawing.Size Size
        {
            get
            {
                return new System.Drawing.Size(Allocation.Width, Allocation.Height);
            }
        }


        public System.Drawing.Point PointToScreen(System.Drawing.Point point)
        {
            return point;
        }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// IsDisposed lets Destroy run only on the first call, while base.Dispose still runs on
        /// every call.
        /// </summary>
        public new void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                Destroy();
            }
            base.Dispose();
        }
    }
}
