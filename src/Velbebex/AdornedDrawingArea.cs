/*
 * Exposes a Gtk drawing area as an adorned canvas: adding, removing, finding and recreating
 * adornments all go to MainAdornerList. Clipping, back buffer and size come from the clipper and
 * backBuffer fields kept elsewhere in the partial class.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Velbebex.Common.Controls;
using Velbebex.Extensions;
using Velbebex.Graphing;
using Velbebex.MVVM.Gtk;

namespace Velbebex
{
	partial class AdornedDrawingArea : Gtk.DrawingArea, IAdornedCanvas {
		public IClipper Clipper {	get { return this.clipper;	}	}
		public new IBackBuffer BackBuffer	{	get { return backBuffer;	}	}

		public void AddMainObject(IAdornment obj) {
			this.MainAdornerList.Add(obj);
		}

		public List<IAdornment> FindAllAdornments(bool adornmentsOnly) {
			return MainAdornerList.FindAll(adornmentsOnly);
		}

		public void RemoveMainObject(IAdornment obj) {
			this.MainAdornerList.Remove(obj);
		}

		public void RecreateAdornments()	{
			MainAdornerList.RecreateAdornments();
		}

		/// <summary>
		/// IsDisposed makes the adornment list disposal and widget destruction happen once, but
		/// base.Dispose still runs on every call.
		/// </summary>
		public override void Dispose() {
			if (!IsDisposed) {
				MainAdornerList.Dispose();
				IsDisposed = true;
				Destroy();
			}
			base.Dispose();
		}

		public new Size Size {
			get { return backBuffer.Size; }
		}
	}
}
