/*
 * Themed image for options panel tabs, drawing pixbufs from one provider shared by all instances.
 * Every constructor leads to the four-argument one, which gives the base lambdas for attaching to
 * and detaching from the provider's CacheChanged event.
 */
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Controls.Themed
{
  public class OptionsPanelTabImage : ThemedImageBase
  {
    private static readonly OptionsPanelPixbufProvider PixbufProvider = VelbebexIoC.Default.Resolve<OptionsPanelPixbufProvider>();

    public OptionsPanelTabImage(string maskResourceId, bool isInverted, int width, int height)
      : base((a) => { PixbufProvider.CacheChanged += a; }, (a) => { PixbufProvider.CacheChanged -= a; }, maskResourceId, isInverted, width, height)
    {
    }

    /// <summary>
    /// The shorter constructors fill the missing arguments with not inverted and -1 for width and
    /// height.
    /// </summary>
    public OptionsPanelTabImage(string maskResourceId) : this(maskResourceId, false, -1, -1)
    {
    }

    public OptionsPanelTabImage(string maskResourceId, bool isInverted) : this(maskResourceId, isInverted, -1, -1)
    {
    }

    public OptionsPanelTabImage(string maskResourceId, int width, int height) : this(maskResourceId, false, width, height)
    {
    }

    protected override Gdk.Pixbuf GetImage(string resourceId, ThemedIconState state) => PixbufProvider.GetImage(resourceId, state);
  }
}
