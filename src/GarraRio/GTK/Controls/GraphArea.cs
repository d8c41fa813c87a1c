/*
 * Shows the most recently supplied image on a grid by painting a cached pixbuf at the widget's
 * top-left corner whenever it is drawn. UpdateImage bundles the widget and the new image into an
 * ImageUpdateState and queues that state's UpdatePixbuf on the shared synchronizer's background
 * invoker. The _lock object guards reading the cache during drawing.
 */
using Gdk;
using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using GarraRio.GTK.Helpers;
using Image = Gtk.Image;
using CairoHelper = Gdk.CairoHelper;

namespace GarraRio.GTK.Controls
{
  public partial class GraphArea : Grid
  {
    private static readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

    private readonly object _lock = new object();

    public Pixbuf PixbufCache { get; private set; }

    /// <summary>
    /// The cached pixbuf is painted first, under _lock, and the base draw then runs on top of it,
    /// so child widgets appear over the image.
    /// </summary>
    protected override bool OnDrawn(Cairo.Context cr)
    {
      lock (_lock)
      {
        if (PixbufCache == null)
          return base.OnDrawn(cr);

        CairoHelper.SetSourcePixbuf(cr, PixbufCache, 0, 0);
        cr.Paint();
      }
      return base.OnDrawn(cr);
    }

    public void UpdateImage(IImage img)
    {
      // A fresh state object is made for each call, so every queued update carries its own owner
      // and image pair.
      ImageUpdateState state = new ImageUpdateState();
      state.Owner = this;
      state.Image = img;
      _synchronizer.InvokeInBackground(state.UpdatePixbuf);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Releases the cached pixbuf only on an explicit dispose, not when the finalizer path
        // passes false.
        PixbufCache?.Dispose();
      }

      base.Dispose(disposing);
    }

    private sealed partial class ImageUpdateState
    {
      public GraphArea Owner;
      public IImage Image;
    }
  }
}
