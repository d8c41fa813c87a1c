/*
 * Themed icon provider that builds a new ContextHelpPixbuf for each resource id it is asked to
 * create.
 */
using Velbebex.Services.Themes;

namespace GarraRio.GTK.Helpers.Theme
{
    public class ContextHelpPixbufProvider : ThemedIconProvider<ContextHelpIcon<Gdk.Pixbuf>, Gdk.Pixbuf>
    {
        protected override ContextHelpIcon<Gdk.Pixbuf> CreateThemedIcon(string resourceId)
        {
            return new ContextHelpPixbuf(resourceId);
        }
    }
}
