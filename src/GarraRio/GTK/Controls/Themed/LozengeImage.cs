/*
 * Themed image whose pixbufs come from a lozenge provider shared by all instances. The constructor
 * gives the base lambdas that subscribe to and unsubscribe from the provider's CacheChanged event.
 * GetImage looks images up by mask id and state.
 */
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Controls.Themed
{
  public class LozengeImage : ThemedImageBase
  {
    private static readonly LozengePixbufProvider PixbufProvider = VelbebexIoC.Default.Resolve<LozengePixbufProvider>();

    public LozengeImage(string maskResourceId, bool isInverted, int width, int height)
      : base((a) => { PixbufProvider.CacheChanged += a; }, (a) => { PixbufProvider.CacheChanged -= a; }, maskResourceId, isInverted, width, height)
    {
    }

    protected override Gdk.Pixbuf GetImage(string resourceId, ThemedIconState state) => PixbufProvider.GetImage(resourceId, state);
  }
}
