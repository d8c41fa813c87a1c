using System;
using Velbebex.MVVM.Base;

namespace Velbebex.MVVM.GTK.Extensions
{
    /// <summary>Runs widget work on the GTK main thread.</summary>
    public static class WidgetThreadExtensions
    {
        /// <summary>Runs <paramref name="action"/> with the widget on the main thread (inline when already there).</summary>
        public static void OnMainThread<TWidget>(this TWidget widget, Action<TWidget> action) where TWidget : Gtk.Widget
        {
            Synchronizer.Current.InvokeOnMainThread(() => action(widget));
        }
    }
}
