/*
 * GDK form of the lozenge themed icon: it passes the mask resource id to the base and converts
 * images to Gdk.Pixbuf.
 */
using System;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.Themes;
using GarraRioViews;

namespace GarraRio.GTK.Helpers.Theme
{
    public class LozengePixbuf : LozengeIcon<Gdk.Pixbuf>
    {
        public LozengePixbuf(String maskResourceId) : base(maskResourceId){}

        protected override Gdk.Pixbuf ConvertImage(IImage image)
        {
            return ImageToPixbufConverter.ToPixbuf(image);
        }
    }
}
