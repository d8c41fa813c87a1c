/*
 * Puts text or images on the system CLIPBOARD selection, always running the GTK call through the
 * main-thread synchronizer.
 */
using Gdk;
using Gtk;
using Velbebex.Common.Interfaces;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace GarraRioViews
{
    internal sealed class ClipboardService : IClipboard
    {
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
        private readonly Atom clipboardAtom = Atom.Intern("CLIPBOARD", false);

        public void SetText(string text)
        {
            synchronizer.InvokeOnMainThread(() => Clipboard.Get(clipboardAtom).Text = text);
        }

        public void SetImage(IImage image)
        {
            // The pixel data is read as 8-bit RGBA with alpha and rows of Width*4 bytes, so a
            // 100-pixel-wide image must supply 400 bytes per row.
            synchronizer.InvokeOnMainThread(() => Clipboard.Get(clipboardAtom).Image = new Pixbuf(image.GetPixelData(), Colorspace.Rgb, true, 8, image.Width, image.Height, image.Width * 4));
        }
    }
}
