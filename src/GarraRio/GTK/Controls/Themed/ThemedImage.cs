/*
 * Themed image drawn from the general themed icon provider, which is resolved once from the IoC
 * container and shared by every instance. The full constructor gives the base lambdas to attach to
 * and detach from the provider's CacheChanged event. GetImage asks the provider for the mask in
 * the requested state.
 */
using Gdk;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.Controls.Themed
{
  /// <summary>
  /// Themed image from the general icon provider, which also receives the predetermined colour. The
  /// shorter constructors pass -1 for width and height.
  /// </summary>
  public class ThemedImage : ThemedImageBase
  {
    /// <summary>
    /// Because this field is static, the provider is resolved only once, when the type is first
    /// initialised.
    /// </summary>
    private static readonly PixbufThemedIconProvider PixbufProvider = VelbebexIoC.Default.Resolve<PixbufThemedIconProvider>();

    public ThemedImage(string maskResourceId, bool isInverted, int width, int height)
      : base((a) => { PixbufProvider.CacheChanged += a; }, (a) => { PixbufProvider.CacheChanged -= a; }, maskResourceId, isInverted, width, height)
    {

    }

    public ThemedImage(string maskResourceId) : this(maskResourceId, false, -1, -1)
    {

    }

    public ThemedImage(string maskResourceId, bool isInverted) : this(maskResourceId, isInverted, -1, -1)
    {

    }

    public ThemedImage(string maskResourceId, int width, int height) : this(maskResourceId, false, width, height)
    {

    }

    protected override Pixbuf GetImage(string resourceId, ThemedIconState state)
    {
      return PixbufProvider.GetImage(resourceId, state, PredeterminedColor);
    }
  }
}
