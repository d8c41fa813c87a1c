/*
 * GDK form of the options-panel tab icon: the mask resource id goes to the base, and every
 * converted image comes back as a Gdk.Pixbuf via ImageToPixbufConverter.
 */
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.Themes;
using GarraRioViews;
using System;

namespace GarraRio.GTK.Helpers.Theme
{
    public class OptionsPanelTabPixbuf : OptionsPanelTabIcon<Gdk.Pixbuf>
    {
        public OptionsPanelTabPixbuf(String maskResourceId) : base(maskResourceId)
        {
        }

        protected override Gdk.Pixbuf ConvertImage(IImage image)
        {
            return ImageToPixbufConverter.ToPixbuf(image);
        }
    }
}
