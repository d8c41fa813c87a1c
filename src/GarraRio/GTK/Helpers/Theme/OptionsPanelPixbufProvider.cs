/*
 * Themed icon provider for options-panel tabs, where each requested resource id becomes a new
 * OptionsPanelTabPixbuf.
 */
using Velbebex.Services.Themes;
using System;

namespace GarraRio.GTK.Helpers.Theme
{
    public class OptionsPanelPixbufProvider : ThemedIconProvider<OptionsPanelTabIcon<Gdk.Pixbuf>, Gdk.Pixbuf>
    {
        protected override OptionsPanelTabIcon<Gdk.Pixbuf> CreateThemedIcon(String resourceId)
        {
            return new OptionsPanelTabPixbuf(resourceId);
        }
    }
}
