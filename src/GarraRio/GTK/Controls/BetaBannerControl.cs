/*
 * Shows a resource image loaded from bytes at the requested size, pinned to the top-end corner,
 * with NoShowAll keeping it out of a parent's ShowAll.
 */
using Gdk;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.GTK.Controls;

public class BetaBannerControl : Image
{
    public BetaBannerControl(int width, int height)
    {
        var localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        Pixbuf = new Pixbuf((localizer).GetObject("IconsImages.BetaIcon_216x136") as byte[], width, height);
        Visible = true;
        NoShowAll = true;
        Halign = Align.End;
        Valign = Align.Start;
    }
}
