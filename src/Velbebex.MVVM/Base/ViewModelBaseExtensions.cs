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
        // The same forms, each with a trailing optional invokeNow, are in Velbebex.MVVM.GTK.WidgetBindingExtensions
        // for views that import only that namespace; where both namespaces are in scope, C# prefers these
        // (no default argument to fill in), so the calls are not ambiguous.

        /// <summary>Calls <paramref name="fn"/> with the value of <c>() => vm.Property</c> when it changes.</summary>
        public static IDisposable AttachMethodUp<TViewModel, T>(this TViewModel viewModel, Expression<Func<T>> expr,
            Action<T> fn) where TViewModel : ViewModelBase
        {
            return Attach(viewModel, expr, fn, false);
        }

        /// <summary>Calls <paramref name="fn"/> with the value of <c>() => vm.Property</c> when it changes.</summary>
        public static IDisposable AttachMethodUp<T>(this ViewModelBase viewModel, Expression<Func<T>> expr, Action<T> fn)
        {
            return Attach(viewModel, expr, fn, false);
        }

        /// <summary>Calls <paramref name="fn"/> with the value of <c>vm => vm.Property</c> when it changes.</summary>
        public static IDisposable AttachMethodUp<TViewModel, T>(this TViewModel viewModel,
            Expression<Func<TViewModel, T>> expr, Action<T> fn) where TViewModel : ViewModelBase
        {
            return Attach(viewModel, expr, fn, false);
        }

        /// <summary>The core of the <c>() => vm.Property</c> forms; <paramref name="invokeNow"/> also calls with the current value.</summary>
        internal static IDisposable Attach<T>(ViewModelBase viewModel, Expression<Func<T>> property, Action<T> method,
            bool invokeNow)
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (method == null) throw new ArgumentNullException(nameof(method));
            var getter = property.Compile();
            var watch = PropertyWatch.Watch(viewModel, property, () =>
            {
                if (!viewModel.IsDisposed) method(getter());
            });
            if (invokeNow) method(getter());
            return watch;
        }

        /// <summary>The core of the <c>vm => vm.Property</c> forms; <paramref name="invokeNow"/> also calls with the current value.</summary>
        internal static IDisposable Attach<TViewModel, T>(TViewModel viewModel, Expression<Func<TViewModel, T>> property,
            Action<T> method, bool invokeNow) where TViewModel : ViewModelBase
        {
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (method == null) throw new ArgumentNullException(nameof(method));
            var getter = property.Compile();
            var owner = Extensions.ExpressionExtensions.GetOwner(property, viewModel) as System.ComponentModel.INotifyPropertyChanged ?? viewModel;
            var watch = PropertyWatch.Watch(owner, Extensions.ExpressionExtensions.GetPropertyName(property), () =>
            {
                if (!viewModel.IsDisposed) method(getter(viewModel));
            });
            if (invokeNow) method(getter(viewModel));
            return watch;
        }
    }
}
