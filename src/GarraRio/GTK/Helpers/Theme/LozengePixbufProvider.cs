/*
 * Themed icon provider whose factory method creates a LozengePixbuf for a given resource id.
 */
using Velbebex.Services.Themes;

namespace GarraRio.GTK.Helpers.Theme
{
    public class LozengePixbufProvider : ThemedIconProvider<LozengeIcon<Gdk.Pixbuf>, Gdk.Pixbuf>
    {
        protected override LozengeIcon<Gdk.Pixbuf> CreateThemedIcon(string resourceId)
        {
            return new LozengePixbuf(resourceId);
        }
    }
}
