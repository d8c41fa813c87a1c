using System;
using System.Linq.Expressions;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;

namespace Velbebex.MVVM.GTK
{
    /// <summary>
    /// The widget bindings of <see cref="WidgetBindingSpecExtensions"/> for code that imports only
    /// Velbebex.MVVM.GTK. (Their receiver is generic, so where both classes are in scope the compiler
    /// picks one of them without ambiguity; both do the same.)
    /// </summary>
    public static class WidgetBindingExtensions
    {
        /// <summary>See <see cref="WidgetBindingSpecExtensions.AttachPropertyUp{T}"/>.</summary>
        public static IDisposable AttachPropertyUp<TWidget, T>(this TWidget widget, ViewModelBase viewModel,
            Expression<Func<T>> widgetProperty, Expression<Func<object>> returnProperty) where TWidget : Widget
        {
            return WidgetBindingSpecExtensions.AttachPropertyUp(widget, viewModel, widgetProperty, returnProperty);
        }

        /// <summary>See <see cref="WidgetBindingSpecExtensions.AttachMethodUp{T}"/>.</summary>
        public static IDisposable AttachMethodUp<TWidget, T>(this TWidget widget, ViewModelBase viewModel,
            Expression<Func<object>> property, Action<T> method) where TWidget : Widget
        {
            return WidgetBindingSpecExtensions.AttachMethodUp(widget, viewModel, property, method);
        }

        /// <summary>
        /// As the other form, with the property typed, so that a method group can be passed:
        /// <c>AttachMethodUp(vm, () => vm.IsOn, OnIsOnChanged)</c>.
        /// </summary>
        public static IDisposable AttachMethodUp<TWidget, T>(this TWidget widget, ViewModelBase viewModel,
            Expression<Func<T>> property, Action<T> method) where TWidget : Widget
        {
            return WidgetBindingSpecExtensions.AttachMethodUp(widget, viewModel, property, method);
        }

        /// <summary>
        /// Calls <paramref name="fn"/> with the value of <c>() => vm.Property</c> each time it changes later:
        /// see <see cref="ViewModelBaseExtensions"/>. (Here with a generic receiver for views that import
        /// only this namespace; where both are in scope, this form is chosen.)
        /// </summary>
        public static IDisposable AttachMethodUp<TViewModel, T>(this TViewModel viewModel, Expression<Func<T>> expr,
            Action<T> fn) where TViewModel : ViewModelBase
        {
            return ViewModelBaseExtensions.Attach(viewModel, expr, fn);
        }
    }
}
