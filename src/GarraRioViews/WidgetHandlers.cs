/*
 * Delegate types for GTK widget events, each receiving the sending widget plus an event-args type
 * from the helpers' events namespace that identifies the request or notification.
 */
using GarraRio.GTK.Helpers.Events;

namespace GarraRioViews
{
	internal delegate void WidgetActionHandler(Gtk.Widget widget, DockRequestArgs args);

	internal delegate void WidgetDataHandler(Gtk.Widget widget, HoverRequestEventArgs args);

	internal delegate void PassFocusActionHandler(Gtk.Widget widget, PassFocusActionEventArgs args);

	internal delegate void WidgetRequestHandler(Gtk.Widget widget, WidgetRequestEventArgs args);

	internal delegate void WidgetNotifyHandler(Gtk.Widget widget, WidgetNotifyEventArgs args);

	/// <summary>
	/// The only generic handler here; T is the payload type carried by the callback args.
	/// </summary>
	internal delegate void WidgetCallbackHandler<T>(Gtk.Widget widget, WidgetCallbackEventArgs<T> args);

	internal delegate void ViewportSplitterChangedHandler(Gtk.Widget widget, ViewportSplitterChangedEventArgs args);
}
