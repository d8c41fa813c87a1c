/*
 * Popover styled by a CSS provider with square corners and theme-supplied background and 1px
 * border colors, applied through the themed_popover class. Releases of button 1 are always
 * reported as handled after the base handler runs, while other buttons return the base result. The
 * provider is disposed with the popover.
 */
using Gdk;
using GLib;
using Gtk;
using GarraRioViews;
using Object = GLib.Object;

namespace GarraRio.GTK.Controls.Themed
{
    public class ThemedPopover : Popover
    {
        private const string drawingPanelRectangleStyle = ".themed_popover {\r\n  border-radius: 0;\r\n  background-color: {{DialogBackgroundColor}};\r\n  border: 1px solid {{DialogBorderColor}};\r\n}";
        private readonly ThemeCssProvider _themer;
        public ThemedPopover(Widget relativeTo) : base(relativeTo)
        {
            _themer = new ThemeCssProvider(drawingPanelRectangleStyle, null);
            _themer.ThemeWidget(this, new SingleItemList<string>("themed_popover"), false);
        }

        public new Widget Child
        {
            get { return base.Child; }
            set { base.Child = value; }
        }

        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            var clickHasBeenConsumed = base.OnButtonReleaseEvent(evnt);
            return (evnt.Button == 1) | clickHasBeenConsumed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _themer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
