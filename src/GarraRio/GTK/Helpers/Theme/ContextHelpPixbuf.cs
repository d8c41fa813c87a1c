/*
 * GDK form of the context-help themed icon: the mask resource id goes to the base class, and each
 * image is converted into a Gdk.Pixbuf.
 */
using System;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.Themes;
using GarraRioViews;

namespace GarraRio.GTK.Helpers.Theme
{
    public class ContextHelpPixbuf : ContextHelpIcon<Gdk.Pixbuf>
    {
        public ContextHelpPixbuf(String maskResouceId) : base(maskResouceId)
        {
        }

        protected override Gdk.Pixbuf ConvertImage(IImage image)
        {
            return ImageToPixbufConverter.ToPixbuf(image);
        }
    }
}
