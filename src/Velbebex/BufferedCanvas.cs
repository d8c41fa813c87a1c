/*
 * Adds back-buffer change notification and painting to the adorned drawing area. Draw first copies
 * the back buffer image unscaled at the origin, then lets Diagram paint over it.
 */
using System;
using System.Drawing;
using Velbebex.Common.Controls;
using Point = System.Drawing.Point;

namespace Velbebex
{
	partial class BufferedCanvas : AdornedDrawingArea, IBackBufferSource, DeviceSettings, IAdornedCanvas {
		public event EventHandler BackBufferChanged;

		public void ResetBackBuffer() {
			// Resets to a default 26 by 26 size through the sized overload.
			ResetBackBuffer(new Size(26, 26));
		}

		void OnBackBufferChanged() {
			if (BackBufferChanged != null) {
				BackBufferChanged(this, EventArgs.Empty);
			}
		}


		void Draw(Graphics g) {
			g.DrawImageUnscaled(BackBuffer.Image, Point.Empty);
			Diagram.DrawTo(g, BackBuffer);
		}

		public void SelectObjectsAtPoint(PointF point, ISelectionAccumulator accumulator) {
			MainAdornerList.SelectAtPoint(point, accumulator);
		}
	}
}
