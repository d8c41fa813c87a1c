using System;
using System.Linq.Expressions;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;

namespace Velbebex.MVVM.GTK
{
    /// <summary>
    /// The bindings of <see cref="WidgetBindingSpecExtensions"/> and <see cref="ViewModelBaseExtensions"/>
    /// for code that imports only Velbebex.MVVM.GTK. Where those namespaces are in scope too, the compiler
    /// picks one form without ambiguity: the forms here either have a generic receiver (a better match)
    /// or end with an optional parameter (C# prefers the form that needs no default argument); all do
    /// the same.
    /// </summary>
    public static class WidgetBindingExtensions
    {
        /// <summary>See <see cref="WidgetBindingSpecExtensions.AttachPropertyUp{T}"/>.</summary>
        public static IDisposable AttachPropertyUp<TWidget, T>(this TWidget widget, ViewModelBase viewModel,
            Expression<Func<T>> widgetProperty, Expression<Func<object>> returnProperty) where TWidget : Widget
        {
            return WidgetBindingSpecExtensions.AttachPropertyUp(widget, viewModel, widgetProperty, returnProperty);
        }

        /// <summary>
        /// See <see cref="WidgetBindingSpecExtensions.AttachPropertyUp{T}"/>; for calls that give the
        /// type argument (<c>AttachPropertyUp&lt;bool&gt;(...)</c>). With <paramref name="converter"/>, the
        /// view model value passes through it first.
        /// </summary>
        public static IDisposable AttachPropertyUp<T>(this Widget widget, ViewModelBase viewModel,
            Expression<Func<T>> widgetProperty, Expression<Func<object>> returnProperty, Func<object, T> converter = null)
        {
            if (converter == null)
                return WidgetBindingSpecExtensions.AttachPropertyUp(widget, viewModel, widgetProperty, returnProperty);
            var getter = PropertyWatch.Getter(returnProperty);
            return WidgetBindingSpecExtensions.Up(widget, viewModel, widgetProperty, returnProperty, () => converter(getter()));
        }

        /// <summary>See <see cref="WidgetBindingSpecExtensions.AttachMethodUp{T}(Widget, ViewModelBase, Expression{Func{object}}, Action{T})"/>.</summary>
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
        /// For calls that give the type argument (<c>AttachMethodUp&lt;bool&gt;(vm, () => vm.IsOn, ...)</c>);
        /// <paramref name="invokeNow"/> also calls with the current value.
        /// </summary>
        public static IDisposable AttachMethodUp<T>(this Widget widget, ViewModelBase viewModel,
            Expression<Func<object>> property, Action<T> method, bool invokeNow = false)
        {
            var binding = WidgetBindingSpecExtensions.AttachMethodUp(widget, viewModel, property, method);
            if (invokeNow) method((T)Velbebex.MVVM.Extensions.ExpressionExtensions.ConvertTo(PropertyWatch.Getter(property)(), typeof(T)));
            return binding;
        }

        /// <summary>As the other form, with the property typed.</summary>
        public static IDisposable AttachMethodUp<T>(this Widget widget, ViewModelBase viewModel,
            Expression<Func<T>> property, Action<T> method, bool invokeNow = false)
        {
            var binding = WidgetBindingSpecExtensions.AttachMethodUp(widget, viewModel, property, method);
            if (invokeNow) method(property.Compile()());
            return binding;
        }

        /// <summary>
        /// Calls <paramref name="fn"/> with the value of <c>() => vm.Property</c> each time it changes later
        /// (see <see cref="ViewModelBaseExtensions"/>); <paramref name="invokeNow"/> also calls with the current value.
        /// </summary>
        public static IDisposable AttachMethodUp<TViewModel, T>(this TViewModel viewModel, Expression<Func<T>> expr,
            Action<T> fn, bool invokeNow = false) where TViewModel : ViewModelBase
        {
            return ViewModelBaseExtensions.Attach(viewModel, expr, fn, invokeNow);
        }

        /// <summary>As the other form, for calls that give only the value's type argument.</summary>
        public static IDisposable AttachMethodUp<T>(this ViewModelBase viewModel, Expression<Func<T>> expr, Action<T> fn,
            bool invokeNow = false)
        {
            return ViewModelBaseExtensions.Attach(viewModel, expr, fn, invokeNow);
        }

        /// <summary>As the other form, with the property read by <c>vm => vm.Property</c>.</summary>
        public static IDisposable AttachMethodUp<TViewModel, T>(this TViewModel viewModel,
            Expression<Func<TViewModel, T>> expr, Action<T> fn, bool invokeNow = false) where TViewModel : ViewModelBase
        {
            return ViewModelBaseExtensions.Attach(viewModel, expr, fn, invokeNow);
        }
    }
}
