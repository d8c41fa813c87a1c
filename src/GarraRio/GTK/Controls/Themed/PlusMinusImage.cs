/*
 * Themed image whose pixbufs come from the up/down icon provider, resolved once and shared by all
 * instances. The full constructor gives the base lambdas that add and remove its handler on the
 * provider's CacheChanged event. GetImage passes the mask id and state on to the provider.
 */
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using GarraRioViews;

namespace GarraRio.GTK.Controls.Themed
{
  public class PlusMinusImage : ThemedImageBase
  {
    private static readonly PixbufUpDownIconProvider PixbufProvider = VelbebexIoC.Default.Resolve<PixbufUpDownIconProvider>();

    public PlusMinusImage(string maskResourceId, bool isInverted, int width, int height)
      : base((a) => { PixbufProvider.CacheChanged += a; }, (a) => { PixbufProvider.CacheChanged -= a; }, maskResourceId, isInverted, width, height)
    {
    }

    /// <summary>
    /// Omitted arguments default to not inverted and -1 for both dimensions.
    /// </summary>
    public PlusMinusImage(string maskResourceId) : this(maskResourceId, false, -1, -1)
    {
    }

    public PlusMinusImage(string maskResourceId, bool isInverted) : this(maskResourceId, isInverted, -1, -1)
    {
    }

    public PlusMinusImage(string maskResourceId, int width, int height) : this(maskResourceId, false, width, height)
    {
    }

    protected override Gdk.Pixbuf GetImage(string resourceId, ThemedIconState state) => PixbufProvider.GetImage(resourceId, state);
  }
}
