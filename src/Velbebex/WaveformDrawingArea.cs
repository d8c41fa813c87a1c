/*
 * Hosts a waveform view in a GTK widget. The widget forwards mouse input to a
 * WaveformPointerController and draws through that controller. Button-press, button-release and
 * motion events are converted by EventArgsConverter.bgl and passed to matching controller methods.
 * Expose events are drawn by ImageConverter.aar through a System.Drawing.Graphics callback,
 * DrawWaveform, which sizes everything from the widget's current allocation. The controller also
 * holds this widget as its IWaveFormControl, so it can read PictureBoxSize and call
 * InvalidateRegion. Several interface members have empty bodies.
 */
namespace Velbebex
{
    internal partial class WaveformDrawingArea : Gtk.DrawingArea, IWaveFormControl
    {
        /// <summary>
        /// The controller gets both the model and this widget, so it can read sizes and ask for
        /// redraws. AddEvents widens the widget's event mask, and GTK delivers pointer events to a
        /// DrawingArea only for event kinds in that mask.
        /// </summary>
        public WaveformDrawingArea(IWaveformModel model)
        {
            context = model;
            controller = new WaveformPointerController(context, (IWaveFormControl)this);
            base.AddEvents(Constants.cbx(48));
            base.ButtonPressEvent += new Gtk.ButtonPressEventHandler(OnButtonPress);
            base.ButtonReleaseEvent += new Gtk.ButtonReleaseEventHandler(OnButtonRelease);
            base.MotionNotifyEvent += new Gtk.MotionNotifyEventHandler(OnMotionNotify);
        }

        /// <summary>
        /// All three pointer handlers first convert the GTK-specific args through the same
        /// EventArgsConverter.bgl call, so the controller gets one argument form.
        /// </summary>
        private void OnButtonPress(object sender, Gtk.ButtonPressEventArgs args)
        {
            // Mouse Down event
            controller.__nd3bff2f46df9d97c71c9e1e2(sender, EventArgsConverter.bgl(args));
        }

        private void OnButtonRelease(object sender, Gtk.ButtonReleaseEventArgs args)
        {
            // Mouse Up event
            controller.__nbd7333b06d436e7cae2560e0(sender, EventArgsConverter.bgl(args));
        }

        private void OnMotionNotify(object sender, Gtk.MotionNotifyEventArgs args)
        {
            // Mouse Move event
            controller.__n5af0acca57065538ce20fc86(sender, EventArgsConverter.bgl(args));
        }

        /// <summary>
        /// The flag comes from Constants.cbx(2). The base result is returned after drawing.
        /// </summary>
        protected override bool OnExposeEvent(Gdk.EventExpose evnt)
        {
            ImageConverter.aar(evnt, new System.Action<System.Drawing.Graphics>(DrawWaveform), Constants.cbx(2) != 0);
            return base.OnExposeEvent(evnt);
        }

        public IZoomTool ZoomTool
        {
            get
            {
                return zoomTool;
            }
            set
            {
                zoomTool = value;
            }
        }

        /// <summary>
        /// This reads the live allocation, so the value changes after each resize and always
        /// matches the size DrawWaveform uses.
        /// </summary>
        public System.Drawing.Size PictureBoxSize
        {
            get
            {
                return new System.Drawing.Size(base.Allocation.Width, base.Allocation.Height);
            }
        }

        public System.Windows.Forms.Cursor PictureBoxCursor
        {
            set
            {
                pictureBoxCursor = value;
            }

            private get
            {
                return pictureBoxCursor;
            }
        }

        /// <summary>
        /// This property is write-only, and each assignment goes straight to the controller's bool
        /// overload.
        /// </summary>
        public bool RestartDrawing
        {
            set
            {
                controller.__nd3bff2f46df9d97c71c9e1e2(value);
            }
        }

        public void ResetZoomSettings()
        {
        }

        public void UpdateAutoMinScrollSize()
        {

        }

        public void UpdatePreviousPanelSize()
        {

        }

        /// <summary>
        /// QueueDraw only schedules an expose, so drawing happens later through OnExposeEvent and
        /// DrawWaveform, not during this call.
        /// </summary>
        public void InvalidateRegion()
        {
            base.QueueDraw();
        }

        /// <summary>
        /// The rectangle covers the whole allocation from origin (0,0). For a 400x120 allocation it
        /// is (0,0,400,120). The two controller calls run in this order on the same Graphics: first
        /// with origin, size and rectangle, then with size alone.
        /// </summary>
        private void DrawWaveform(System.Drawing.Graphics graphics)
        {
            System.Drawing.Size size = new System.Drawing.Size(base.Allocation.Width, base.Allocation.Height);
            System.Drawing.Point empty = System.Drawing.Point.Empty;
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(empty, size);
            controller.__nd3bff2f46df9d97c71c9e1e2(graphics, empty, size, rect);
            controller.__nd3bff2f46df9d97c71c9e1e2(graphics, size);
        }
    }
}
