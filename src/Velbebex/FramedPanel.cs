/*
 * Adapts a Gtk frame to IPanel. Text maps to the frame label, and child widgets go into an inner
 * VBox that the constructor adds to the frame.
 */
using System;
using System.Windows.Forms;

namespace Velbebex {
	public class FramedPanel : Gtk.Frame, IPanel {
		public event EventHandler Enter;
		public string Text { get { return Label; } set { Label = value; } }
		public Gtk.VBox Container { get; private set;	}

		public FramedPanel() {
			Container = new Gtk.VBox();
			this.Add(Container);
		}

		public void Select() {
		}

		public new System.Drawing.Size Size {
			get { return new System.Drawing.Size(Allocation.Width, Allocation.Height); }
		}

		public System.Drawing.Point PointToScreen(System.Drawing.Point point) {
			// Returns the point unchanged, with no translation to screen coordinates.
			return point;
		}

		public bool IsDisposed { get; private set;	}

		/// <summary>
		/// IsDisposed limits Destroy to a single call, but base.Dispose runs each time.
		/// </summary>
		public new void Dispose() {
			if (!IsDisposed) {
				Destroy();
				this.IsDisposed = true;
			}
			base.Dispose();
		}
	}
}
