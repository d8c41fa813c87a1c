using System;
using System.Linq.Expressions;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Binds view code to view model properties. <c>AttachMethodUp</c> calls the method with the new
    /// value each time the property changes later (not for the current value; views call
    /// <see cref="ViewModelBase.Invalidate"/> for that). The call runs on the GTK main thread. Dispose the
    /// returned object to stop.
    /// </summary>
    public static class ViewModelBaseExtensions
    {
        /// <summary>
        /// Calls <paramref name="fn"/> with the value of <c>() => vm.Property</c> when it changes. (The
        /// same form with a generic receiver is in Velbebex.MVVM.GTK.WidgetBindingExtensions, for views
        /// that import only that namespace; where both are in scope that one is chosen.)
        /// </summary>
        public static IDisposable AttachMethodUp<T>(this ViewModelBase viewModel, Expression<Func<T>> expr, Action<T> fn)
        {
            return Attach(viewModel, expr, fn);
        }

        /// <summary>Calls <paramref name="fn"/> with the value of <c>vm => vm.Property</c> when it changes.</summary>
        public static IDisposable AttachMethodUp<TViewModel, T>(this TViewModel viewModel,
            Expression<Func<TViewModel, T>> expr, Action<T> fn) where TViewModel : ViewModelBase
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            if (fn == null) throw new ArgumentNullException(nameof(fn));
            var getter = expr.Compile();
            var owner = Extensions.ExpressionExtensions.GetOwner(expr, viewModel) as System.ComponentModel.INotifyPropertyChanged ?? viewModel;
            return PropertyWatch.Watch(owner, Extensions.ExpressionExtensions.GetPropertyName(expr), () =>
            {
                if (!viewModel.IsDisposed) fn(getter(viewModel));
            });
        }

        /// <summary>The core of the <c>() => vm.Property</c> forms.</summary>
        internal static IDisposable Attach<T>(ViewModelBase viewModel, Expression<Func<T>> property, Action<T> method)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (method == null) throw new ArgumentNullException(nameof(method));
            var getter = property.Compile();
            return PropertyWatch.Watch(viewModel, property, () =>
            {
                if (!viewModel.IsDisposed) method(getter());
            });
        }
    }
}
