/*
 * Runs a plot window that passes zoom and pan slider values to its plot view and fades out when
 * the pointer leaves. Leaving starts a timer and lowers opacity, and re-entering stops the timer
 * and restores opacity. A tick that is not cancelled hides the window on the GTK main loop.
 */
using System;

using Gtk;

using System.Timers;


namespace Velbebex
{
	internal sealed partial class PlotWindow : Gtk.Window, IVisible
	{
		private EventHandler visibleChanged;

		#region IVisible members
		/// <summary>
		/// Hides Widget.VisibleChanged with a handler list that is updated without a lock, using a
		/// CompareExchange retry loop.
		/// </summary>
		public new event EventHandler VisibleChanged
		{
			add
			{
				var handler = visibleChanged;
				while (true)
				{
					EventHandler curV = handler;
					handler = System.Threading.Interlocked.CompareExchange(ref visibleChanged, curV + value, curV);
					if (handler == curV) return;
				}
			}
			remove
			{
				var handler = visibleChanged;
				while (true)
				{
					EventHandler curV = handler;
					handler = System.Threading.Interlocked.CompareExchange(ref visibleChanged, curV - value, curV);
					if (handler == curV) return;
				}
			}
		}

		bool IVisible.Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}
		#endregion

		IAxis axis;

		public IAxis Axis
		{
			get { return axis; }
			private set {axis = value;}
		}

		public double XFactor
		{
			get
			{
				return Constants.GetDouble(12);
			}
		}

		public double YFactor
		{
			get
			{
				return Constants.GetDouble(13);
			}
		}

		private void cbZoom_ValueChanged(object sender, EventArgs e)
		{
			if (plotView != null)
				((IPlotView)plotView).Zoom = (double)zoomBar.Slider.Value;
		}

		private void cbPan_ValueChanged(object sender, EventArgs e)
		{
			if (plotView != null)
				((IPlotView)plotView).Pan = (double)YBar.Slider.Value;
		}

		private void cbWindow_LeaveNotifyEvent(object sender, LeaveNotifyEventArgs e)
		{
            bool onWindow = false;

            int targetX, targetY;
            Gdk.Display.Default.GetPointer(out targetX, out targetY);

            int posX, posY;
            GetPosition(out posX, out posY);

            int targetW, targetH;
            GetSize(out targetW, out targetH);

            // Strict comparisons check the root pointer coordinates against the window's position
            // and size, so a pointer exactly on an edge counts as outside.
            if ((targetX > posX) &&
                (targetY > posY) &&
                (targetX < posX + targetW) &&
                (targetY < posY + targetH))
                onWindow = true;
                

			if (!onWindow)
            {
				// The lock and the Enabled check keep timer state and opacity in step with the
				// enter handler, so repeated leaves do not restart the timer.
				lock (opacityLockObject)
				{
                    if (!fadeTimer.Enabled)
                    {
                        fadeTimer.Start();
                    
                        Opacity = Constants.GetDouble(14);
                    }
				}
			}
        }

		private void cbWindow_EnterNotifyEvent(object sender, EnterNotifyEventArgs e)
		{

			lock (opacityLockObject)
            {
                if (fadeTimer.Enabled)
                {
                    fadeTimer.Stop();

				    Opacity = Constants.GetDouble(7);
                }
			}
		}

		private void cbFadeTimer_Tick(object sender, ElapsedEventArgs e)
		{
			fadeTimer.Stop();
			// Elapsed runs on a timer thread, so the hide is queued onto the GTK main loop.
			Gtk.Application.Invoke(delegate { Hide(); });
		}
		
		private void UpdateSliders(object sender, EventArgs e)
		{
			// Gives the narrower bar the wider one's size: with YBar 40 wide and zoomBar 30 wide,
			// zoomBar requests YBar's width and height.
			Gdk.Size total_size = YBar.Allocation.Size;
			
			if (total_size.Width > zoomBar.Allocation.Size.Width)
			{
				zoomBar.SetSizeRequest(YBar.Allocation.Size.Width, YBar.Allocation.Size.Height);
			}
			else if (total_size.Width < zoomBar.Allocation.Size.Width)
			{
				YBar.SetSizeRequest(zoomBar.Allocation.Size.Width, zoomBar.Allocation.Size.Height);
			}
		}
	}
}
