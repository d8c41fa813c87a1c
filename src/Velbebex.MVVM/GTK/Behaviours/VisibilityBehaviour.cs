using System;
using System.Linq.Expressions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;

namespace Velbebex.MVVM.GTK.Behaviours
{
    /// <summary>Shows or hides a widget as a view model flag changes.</summary>
    public static class VisibilityBehaviour
    {
        /// <summary>The widget is visible while the flag read by <paramref name="isVisible"/> is true.</summary>
        public static IDisposable FollowVisibility(this Gtk.Widget widget, ViewModelBase viewModel, Expression<Func<object>> isVisible)
        {
            return WidgetBindingSpecExtensions.AttachPropertyUp(widget, viewModel, () => widget.Visible, isVisible);
        }
    }
}
