/*
 * Displays frames rendered by a GraphViewModel and turns GTK pointer input into view-model
 * commands. When the widget is resized, OnSizeAllocated clamps the size to at least 70x20 and
 * posts it to the view model through the background synchronizer. The Image binding then copies
 * each new frame into _pixbufCache and queues a redraw, and OnDrawn paints that cache centred in
 * the view-model size. _locker is shared by the binding callback, OnDrawn, OnSizeAllocated and
 * Dispose, so the pixbuf is never swapped while it is being painted. Event unsubscriptions and the
 * binding are gathered in _disposable and released together on Dispose.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime;
using System.Timers;
using Cairo;
using Gdk;
using Gtk;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Mouse;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Graph;
using GarraRio.GTK.Helpers;
using Point = Velbebex.Common.Types.Drawing.Point;
using Size = Velbebex.Common.Types.Drawing.Size;
using Rectangle = Gdk.Rectangle;

#pragma warning disable 618

namespace GarraRio.GTK.Controls
{
  public class GraphSurface : Layout
  {
    private static readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

    private readonly GraphViewModel _viewmodel;
    private Pixbuf _pixbufCache;
    private readonly object _locker = new object();

    private readonly CompositeDisposable _disposable = new CompositeDisposable();
    private int _clientWidth;
    private int _clientHeight;

    private readonly int _minimumWidth = 70;
    private readonly int _minimumHeight = 20;

    /// <summary>
    /// The casts pick the Layout constructor that takes two adjustments, and passing null gives it
    /// none.
    /// </summary>
    public GraphSurface(GraphViewModel vm) : base((Adjustment)null, (Adjustment)null)
    {
      _viewmodel = vm;

      SetupSettings();

      SetupBindings();

      MotionNotifyEvent += View_MotionNotifyEvent;
      EnterNotifyEvent += View_EnterNotify;
      LeaveNotifyEvent += View_LeaveNotify;

      // Each subscription is paired with a matching unsubscription in _disposable, so disposing
      // the control detaches the handlers.
      _disposable.Add(Disposable.Create(() => MotionNotifyEvent -= View_MotionNotifyEvent));
      _disposable.Add(Disposable.Create(() => EnterNotifyEvent -= View_EnterNotify));
      _disposable.Add(Disposable.Create(() => LeaveNotifyEvent -= View_LeaveNotify));
    }

    private void SetupSettings()
    {
      Vexpand = true;
      Hexpand = true;
      Margin = 0;
      CanFocus = true;
      AppPaintable = true;

      // The event mask is cleared first, so only the pointer, button, crossing and scroll events
      // added below are delivered.
      Events = 0;

      AddEvents((int)
                EventMask.PointerMotionMask
                | (int)
                EventMask.ButtonPressMask
                | (int)
                EventMask.ButtonReleaseMask
                | (int)
                EventMask.EnterNotifyMask
                | (int)
                EventMask.LeaveNotifyMask
                | (int)
                EventMask.ScrollMask);
    }

    private void SetupBindings()
    {
      // The value returned by AttachMethodUp goes into _disposable, so the Image callback is
      // released along with the control.
      _disposable.Add(_viewmodel.AttachMethodUp(a => a.Image, (a) =>
      {
        if (a == null)
        {
          return;
        }

        // Frames that arrive while either view-model dimension is zero are skipped and leave the
        // current cache unchanged.
        if (_viewmodel.Size.Width == 0 || _viewmodel.Size.Height == 0)
        {
          return;
        }

        lock (_locker)
        {
          // The pixbuf is reallocated only when the image dimensions change, so same-size frames
          // reuse one buffer. This is done under the lock, so a draw never paints a disposed one.
          if (_pixbufCache == null || _pixbufCache.Width != a.Width
              || _pixbufCache.Height != a.Height)
          {
            _pixbufCache?.Dispose();
            _pixbufCache = new Pixbuf(Colorspace.Rgb, true, 8, a.Width, a.Height);
          }

          // The copy length is width times height times channels; with RGB plus alpha at 8 bits
          // there are 4 channels, so a 100x50 frame copies 20000 bytes.
          a.CopyPixelData(_pixbufCache.Pixels, _pixbufCache.Width * _pixbufCache.Height * _pixbufCache.NChannels);
          QueueDraw();

          // The source image is disposed once its pixels are copied, so only the pixbuf keeps the
          // frame.
          a.Dispose();
        }
      }));
    }

    protected override bool OnButtonPressEvent(EventButton evnt)
    {
      // GTK reports a double click as two ButtonPress events followed by a TwoButtonPress, so
      // MouseEvent still sees both presses before MouseDoubleClick runs.
      if (evnt.Type == EventType.ButtonPress)
      {
        Point p = new Point((int)evnt.X, (int)evnt.Y);
        _viewmodel.MouseEvent.Execute(new MouseInput(p, MouseButtons.Down | evnt.WhichButtonPressed(), 0));
      }
      else if (evnt.Type == EventType.TwoButtonPress)
      {
        Point p = new Point((int)evnt.X, (int)evnt.Y);
        _viewmodel.MouseDoubleClick.Execute(new MouseInput(p, MouseButtons.Down | evnt.WhichButtonPressed(), 0));
      }
      return base.OnButtonPressEvent(evnt);
    }

    protected override bool OnButtonReleaseEvent(EventButton evnt)
    {
      // While a popover holds the grab, releases are not forwarded, so it can handle them itself.
      if (Grab.Current is Popover)
      {
        return base.OnButtonReleaseEvent(evnt);
      }

      Point p = new Point((int)evnt.X, (int)evnt.Y);
      _viewmodel.MouseEvent.Execute(new MouseInput(p, MouseButtons.Up | evnt.WhichButtonPressed(), 0));
      HasFocus = true;
      // Returning true stops the release from propagating while the view model reports a tool in
      // progress.
      if (_viewmodel != null && _viewmodel.IsToolInProgress)
      {
        return true;
      }

      return base.OnButtonReleaseEvent(evnt);
    }

    public event Action<Point> CursorMoved;

    private void View_MotionNotifyEvent(object o, MotionNotifyEventArgs args)
    {
      // A hint motion first runs the leave handler with null arguments, which that handler never
      // reads.
      if (args.Event?.IsHint == true)
      {
        View_LeaveNotify(o, null);
      }

      if (args.Event == null)
      {
        return;
      }

      Point mousePt = new Point((int)args.Event.X, (int)args.Event.Y);
      _viewmodel?.MoveEvent.Execute(new MouseInput(mousePt, MouseButtons.None, 0));

      // Convert.ToInt32 rounds while the cast above truncates, so for X = 10.6 MoveEvent gets 10
      // but CursorMoved gets 11.
      int x = Convert.ToInt32(args.Event.X);
      int y = Convert.ToInt32(args.Event.Y);

      CursorMoved?.Invoke(new Point(x, y));
    }

    private void View_EnterNotify(object o, EnterNotifyEventArgs args)
    {
      _viewmodel?.EnterEvent.Execute(null);
    }

    private void View_LeaveNotify(object o, LeaveNotifyEventArgs args)
    {
      _viewmodel?.LeaveEvent.Execute(null);
    }

    protected override bool OnScrollEvent(EventScroll evnt)
    {
      Point mousePoint = new Point((int)evnt.X, (int)evnt.Y);
      int delta;
      switch (evnt.Direction)
      {
        case ScrollDirection.Smooth:
          // Smooth scrolling keeps only the sign of DeltaY: a negative value gives 120 and zero or
          // positive gives -120, matching the Up and Down steps.
          delta = evnt.DeltaY < 0 ? 120 : -120;
          break;
        case ScrollDirection.Up:
          delta = 120;
          break;
        case ScrollDirection.Down:
          delta = -120;
          break;
        // Left and right scrolls are still forwarded, with a delta of 0.
        default:
          delta = 0;
          break;
      }

      _viewmodel.WheelScrollEvent.Execute(new MouseInput(mousePoint, MouseButtons.None, delta));

      return base.OnScrollEvent(evnt);
    }

    protected override bool OnDrawn(Cairo.Context cr)
    {
      lock (_locker)
      {
        if (_pixbufCache == null)
        {
          return base.OnDrawn(cr);
        }

        // Integer centring: a 780x580 pixbuf in an 800x600 view-model size is drawn at (10,10); a
        // larger pixbuf gets negative offsets and is cropped on both sides.
        int xCenterLocation = (_viewmodel.Size.Width - _pixbufCache.Width) / 2;
        int yCenterLocation = (_viewmodel.Size.Height - _pixbufCache.Height) / 2;

        Gdk.CairoHelper.SetSourcePixbuf(cr, _pixbufCache, xCenterLocation, yCenterLocation);
        cr.Paint();
      }

      return base.OnDrawn(cr);
    }

    protected override void OnSizeAllocated(Rectangle allocation)
    {
      Rectangle newAllocation = allocation;
      // Example: an allocation of 50x300 becomes 70x300.
      int newClientWidth = newAllocation.Width > _minimumWidth ? newAllocation.Width : _minimumWidth;
      int newClientHeight = newAllocation.Height > _minimumHeight ? newAllocation.Height : _minimumHeight;

      newAllocation.Width = newClientWidth;
      newAllocation.Height = newClientHeight;

      // An unchanged clamped size renders nothing again, but the base allocation still runs so
      // children added later (text annotations) get their place.
      if (newClientWidth == _clientWidth && newClientHeight == _clientHeight)
      {
        base.OnSizeAllocated(newAllocation);
        return;
      }

      _clientWidth = newClientWidth;
      _clientHeight = newClientHeight;

      lock (_locker)
      {
        // The test uses the unclamped allocation, but the size posted below is the clamped one.
        if (_viewmodel.Size.Width != allocation.Width || _viewmodel.Size.Height != allocation.Height || _pixbufCache?.Width != allocation.Width || _pixbufCache?.Height != allocation.Height)
        {
          // The Size assignment goes to the synchronizer's background invoker rather than running
          // inside the allocation call.
          _synchronizer.InvokeInBackground(() =>
          {
            _viewmodel.Size = new Size(newClientWidth, newClientHeight);
          });
        }
      }

      newAllocation.Width = _clientWidth;
      newAllocation.Height = _clientHeight;

      base.OnSizeAllocated(newAllocation);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Children are copied to an array first because Remove changes the Children collection
        // during the loop.
        foreach (Widget r in Children.ToArray())
        {
          Remove(r);
          if (_disposable.Contains(r))
          {
            // Rx CompositeDisposable.Remove disposes the item it finds, so these children are
            // disposed here too and the later _disposable.Dispose does not dispose them again.
            _disposable.Remove(r);
          }
          else
          {
            r.Dispose();
          }
        }

        lock (_locker)
        {
          // Clearing the cache under the lock lets a draw that runs concurrently see null and fall
          // back to the base draw.
          _pixbufCache?.Dispose();
          _pixbufCache = null;
        }
        _disposable.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
