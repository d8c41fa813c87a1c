using Gdk;

namespace GarraRio.GTK.Controls
{
  public partial class GraphArea
  {
    private sealed partial class ImageUpdateState
    {
      /// <summary>
      /// Copies the image's RGBA pixels into a new pixbuf (in the background), then swaps it in as
      /// the owner's cache and redraws on the main thread.
      /// </summary>
      public void UpdatePixbuf()
      {
        if (Image == null || Image.Width <= 0 || Image.Height <= 0)
          return;

        var pixels = (byte[])Image.GetPixelData().Clone();
        var pixbuf = new Pixbuf(pixels, Colorspace.Rgb, true, 8, Image.Width, Image.Height, Image.Width * 4);

        _synchronizer.InvokeOnMainThread(() =>
        {
          // The thumbnail may have been dropped (and disposed) while the pixels were copied.
          if (Owner.Handle == System.IntPtr.Zero)
          {
            pixbuf.Dispose();
            return;
          }

          Pixbuf old;
          lock (Owner._lock)
          {
            old = Owner.PixbufCache;
            Owner.PixbufCache = pixbuf;
          }

          old?.Dispose();
          Owner.QueueDraw();
        });
      }
    }
  }
}
