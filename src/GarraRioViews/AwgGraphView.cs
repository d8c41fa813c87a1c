/*
 * Hosts the graph drawing area inside an event box and wires it to the view model. Mouse input and
 * the allocated size are sent to the view model, and every new image from the view model is drawn.
 * Left-button press and release become commands, pointer motion becomes MousePosition, and enter
 * and leave set MouseOverGraph and pick the cursor. OnSizeAllocated keeps viewModel.Size current,
 * and ImageAvailable uses that size to skip images that arrive before a real size is known. The
 * handlers and the drawing area are released through one CompositeDisposable.
 */
using System;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.Common.Helpers;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Mouse;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using EventBox = Gtk.EventBox;
using Grid = Gtk.Grid;
using Point = Velbebex.Common.Types.Drawing.Point;

namespace GarraRioViews
{
    internal sealed class AwgGraphView : Grid
    {
        private readonly AwgGraphViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private GraphArea graphArea;

        public AwgGraphView(AwgGraphViewModel viewModel)
        {
            this.viewModel = viewModel;
            BuildUi();
            BindUi();
            this.viewModel.Invalidate();
        }

        private void BuildUi()
        {
            MarginLeft = 3;
            MarginRight = 3;
            MarginBottom = 3;
            CanFocus = true;
            AppPaintable = true;
            // Setting AllEventsMask on both this grid and the event box lets button, motion and
            // crossing events reach the handlers below.
            AddEvents((int) EventMask.AllEventsMask);

            graphArea = new GraphArea
                     {
                         Hexpand = true,
                         Vexpand = true
                     };
            disposables.Add(graphArea);

            // The event box gives the drawing area a window that receives pointer events. All five
            // handlers are undone together by the single disposable registered below.
            var eventBox = new EventBox();
            eventBox.AddEvents((int) EventMask.AllEventsMask);
            eventBox.Add(graphArea);
            Attach(eventBox, 0, 0, 1, 1);
            eventBox.ButtonPressEvent += OnButtonPressEvent;
            eventBox.ButtonReleaseEvent += OnButtonReleaseEvent;
            eventBox.MotionNotifyEvent += OnMotionNotifyEvent;
            eventBox.EnterNotifyEvent += OnEnterNotifyEvent;
            eventBox.LeaveNotifyEvent += OnLeaveNotifyEvent;
            disposables.Add(Disposable.Create(() =>
                                      {
                                          eventBox.ButtonPressEvent -= OnButtonPressEvent;
                                          eventBox.ButtonReleaseEvent -= OnButtonReleaseEvent;
                                          eventBox.MotionNotifyEvent -= OnMotionNotifyEvent;
                                          eventBox.EnterNotifyEvent -= OnEnterNotifyEvent;
                                          eventBox.LeaveNotifyEvent -= OnLeaveNotifyEvent;
                                      }));

            ShowAll();
        }

        private void OnButtonReleaseEvent(object sender, ButtonReleaseEventArgs e)
        {
            // Checking both the button and the event type means only a left-button release
            // executes MouseLeftButtonUp; releases of other buttons do nothing.
            var isLeftButtonPressed = e.Event.WhichButtonPressed() == MouseButtons.Left;
            if (e.Event.Type == EventType.ButtonRelease && isLeftButtonPressed)
            {
                viewModel.MouseLeftButtonUp.Execute(null);
            }
        }

        private void OnButtonPressEvent(object sender, ButtonPressEventArgs e)
        {
            var isLeftButtonPressed = e.Event.WhichButtonPressed() == MouseButtons.Left;
            // GTK adds 2ButtonPress and 3ButtonPress events for multi-clicks, and these fail the
            // type check. As a result, each physical left press executes MouseLeftButtonDown
            // exactly once.
            if (e.Event.Type == EventType.ButtonPress && isLeftButtonPressed)
            {
                viewModel.MouseLeftButtonDown.Execute(null);
            }
        }

        private void OnMotionNotifyEvent(object sender, MotionNotifyEventArgs e)
        {
            // The int cast truncates the fractional pointer coordinates, for example 12.8, 40.3
            // becomes 12, 40.
            var point = new Point((int) e.Event.X,
                                  (int) e.Event.Y);
            viewModel.MousePosition = point;
        }

        private void OnEnterNotifyEvent(object sender, EnterNotifyEventArgs e)
        {
            viewModel.MouseOverGraph = true;

            // The cursor is chosen by priority: cross if ShowCrossCursor is set, else grab if
            // ShowHandCursor is set, else arrow. The choice is made only on entry, so a flag that
            // changes while the pointer is inside takes effect on the next enter.
            if (viewModel.ShowCrossCursor)
            {
                Window.Cursor = CursorFactory.CreateCursor(Window.Display,
                                                           Cursors.Cross);
            }
            else if (viewModel.ShowHandCursor)
            {
                Window.Cursor = CursorFactory.CreateCursor(Window.Display,
                                                           Cursors.Grab);
            }
            else
            {
                Window.Cursor = CursorFactory.CreateCursor(Window.Display,
                                                           Cursors.Arrow);
            }
        }

        private void OnLeaveNotifyEvent(object sender, LeaveNotifyEventArgs e)
        {
            viewModel.MouseOverGraph = false;
            // On leaving, the cursor is always reset to the arrow, whatever the view model flags
            // say.
            Window.Cursor = CursorFactory.CreateCursor(Window.Display,
                                                       Cursors.Arrow);
        }

        private void BindUi()
        {
            // ImageAvailable runs each time the view model's Image property changes.
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Image,
                                      ImageAvailable));
        }

        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            // The new size is stored before the base allocation runs. While either dimension is
            // still 0, ImageAvailable drops incoming images.
            viewModel.Size = new Velbebex.Common.Types.Drawing.Size(allocation.Width,
                                                          allocation.Height);
            base.OnSizeAllocated(allocation);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns early for a null image, for a zero width or height such as before the first
        /// allocation, or if BuildUi has not yet created graphArea. Otherwise it hands the image to
        /// graphArea.
        /// </summary>
        private void ImageAvailable(IImage image)
        {
            // don't display if the size isn't set correctly
            if (image == null ||
                viewModel.Size.Width == 0 ||
                viewModel.Size.Height == 0 ||
                graphArea == null)
            {
                return;
            }

            graphArea.UpdateImage(image);
        }
    }
}
