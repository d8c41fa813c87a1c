using Gdk;
using Velbebex.Services.Themes;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace GarraRioViews
{
  /// <summary>
  /// Themed Pixbuf icon.
  /// </summary>
  sealed class PixbufThemedIcon : ThemedIcon<Pixbuf>
  {
    public PixbufThemedIcon(string name) : base(name)
    {
    }

    protected override Pixbuf ConvertImage(IImage image)
    {
      return ImageToPixbufConverter.ToPixbuf(image);
    }
  }

  /// <summary>
  /// Copies an image into a new 8-bit RGBA pixbuf; returns null for a null image or one with a zero
  /// or negative size.
  /// </summary>
  static class ImageToPixbufConverter
  {
    public static Pixbuf ToPixbuf(IImage image)
    {
      if (image == null || image.Width <= 0 || image.Height <= 0)
      {
        return null;
      }

      var rv = new Pixbuf(Colorspace.Rgb, true, 8, image.Width, image.Height);
      // Byte count is width × height × channels, so a 10×10 RGBA image copies 400 bytes. Any row
      // padding in the pixbuf stride is not included.
      image.CopyPixelData(rv.Pixels, rv.Width*rv.Height*rv.NChannels);
      return rv;
    }
  }

  /// <summary>
  /// The providers below differ only in the kind of icon they create; each one's ConvertImage goes
  /// through ImageToPixbufConverter.
  /// </summary>
  sealed class PixbufThemedIconProvider : ThemedIconProvider<ThemedIcon<Pixbuf>, Pixbuf>
  {
    protected override ThemedIcon<Pixbuf> CreateThemedIcon(string basename)
    {
      return new PixbufThemedIcon(basename);
    }
  }

  /// <summary>
  /// Themed Pixbuf image for Window Title Bars.
  /// </summary>
  sealed class PixbufTitleBarIcon : TitleBarIcon<Pixbuf>
  {
    public PixbufTitleBarIcon(string name) : base(name)
    {
    }

    protected override Pixbuf ConvertImage(IImage image)
    {
      return ImageToPixbufConverter.ToPixbuf(image);
    }
  }

  /// <summary>
  /// Provider of themed Pixbuf images for Window Titlebar Icons.
  /// </summary>
  sealed class PixbufTitleBarIconProvider : ThemedIconProvider<TitleBarIcon<Pixbuf>, Pixbuf>
  {
    protected override TitleBarIcon<Pixbuf> CreateThemedIcon(string basename)
    {
      return new PixbufTitleBarIcon(basename);
    }
  }

  /// <summary>
  /// Encapsulates a Gtk-themed image for Up and Down arrow buttons.
  /// </summary>
  sealed class PixbufUpDownIcon : UpDownIcon<Pixbuf>
  {
    public PixbufUpDownIcon(string name) : base(name)
    {
    }

    protected override Pixbuf ConvertImage(IImage image)
    {
      return ImageToPixbufConverter.ToPixbuf(image);
    }
  }

  /// <summary>
  /// Provider of themed Up and Down arrow button images for Gtk.
  /// </summary>
  sealed class PixbufUpDownIconProvider : ThemedIconProvider<UpDownIcon<Pixbuf>, Pixbuf>
  {
    protected override UpDownIcon<Pixbuf> CreateThemedIcon(string basename)
    {
      return new PixbufUpDownIcon(basename);
    }
  }
}
