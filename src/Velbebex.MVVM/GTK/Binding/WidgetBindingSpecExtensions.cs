using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Text;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;

namespace Velbebex.MVVM.GTK.Binding
{
    /// <summary>
    /// Binds widget properties to view model properties. Values reach the widget on the GTK main
    /// thread. Each method returns the binding; dispose it to stop. Bindings also stop when the widget
    /// is destroyed.
    /// </summary>
    public static class WidgetBindingSpecExtensions
    {
        /// <summary>Returns the expression itself; lets a lambda be written where an expression is expected.</summary>
        public static Expression<Func<T>> Expr<T>(Expression<Func<T>> expression) => expression;

        /// <summary>
        /// Drives the widget property named by <paramref name="widgetProperty"/> (e.g. <c>() => Sensitive</c>)
        /// from the view model property read by <paramref name="returnProperty"/>: now and on each change.
        /// </summary>
        public static IDisposable AttachPropertyUp<T>(this Widget widget, ViewModelBase viewModel,
            Expression<Func<T>> widgetProperty, Expression<Func<object>> returnProperty)
        {
            var getter = PropertyWatch.Getter(returnProperty);
            return Up(widget, viewModel, widgetProperty, returnProperty, getter);
        }

        /// <summary>As the other form, with the view model property read by <c>vm => vm.Property</c>.</summary>
        public static IDisposable AttachPropertyUp<TViewModel, T>(this Widget widget, TViewModel viewModel,
            Expression<Func<T>> widgetProperty, Expression<Func<TViewModel, object>> returnProperty)
            where TViewModel : ViewModelBase
        {
            var compiled = returnProperty.Compile();
            return Up(widget, viewModel, widgetProperty, returnProperty, () => compiled(viewModel));
        }

        /// <summary>
        /// Calls <paramref name="method"/> with the new value of the view model property each time it
        /// changes later (not for the current value), while the widget lives.
        /// </summary>
        public static IDisposable AttachMethodUp<T>(this Widget widget, ViewModelBase viewModel,
            Expression<Func<object>> property, Action<T> method)
        {
            return MethodUp(widget, viewModel, property, method);
        }

        /// <summary>
        /// As the other form, with the property typed, so that a method group can be passed:
        /// <c>AttachMethodUp(vm, () => vm.IsOn, OnIsOnChanged)</c>.
        /// </summary>
        public static IDisposable AttachMethodUp<T>(this Widget widget, ViewModelBase viewModel,
            Expression<Func<T>> property, Action<T> method)
        {
            return MethodUp(widget, viewModel, property, method);
        }

        private static IDisposable MethodUp<T>(Widget widget, ViewModelBase viewModel, LambdaExpression property,
            Action<T> method)
        {
            if (method == null) throw new ArgumentNullException(nameof(method));
            var getter = PropertyWatch.Getter(property);
            var disposables = new CompositeDisposable();
            var alive = new WidgetLife(widget, disposables);
            disposables.Add(PropertyWatch.Watch(viewModel, property, () =>
            {
                if (alive.IsAlive && !(viewModel?.IsDisposed ?? false))
                    method((T)ExpressionExtensions.ConvertTo(getter(), typeof(T)));
            }));
            return disposables;
        }

        /// <summary>
        /// Two-way binding: the widget property follows the view model property (now and on change),
        /// and a change of the widget property (its GObject notify signal) is written back to the view
        /// model property when that property can be set.
        /// </summary>
        public static IDisposable AttachProperty<T>(this Widget widget, ViewModelBase viewModel,
            Expression<Func<T>> widgetProperty, Expression<Func<object>> viewModelProperty)
        {
            var disposables = new CompositeDisposable { AttachPropertyUp(widget, viewModel, widgetProperty, viewModelProperty) };
            var name = ExpressionExtensions.GetPropertyName(widgetProperty);
            var owner = ExpressionExtensions.GetOwner(widgetProperty) as GLib.Object ?? widget;
            if (name != null && owner != null)
            {
                var getter = PropertyWatch.Getter(widgetProperty);
                var gtkName = GtkPropertyName(name);
                GLib.NotifyHandler handler = (o, args) => Down(viewModel, viewModelProperty, getter());
                try
                {
                    owner.AddNotification(gtkName, handler);
                    disposables.Add(Disposable.Create(() =>
                    {
                        try
                        {
                            owner.RemoveNotification(gtkName, handler);
                        }
                        catch (Exception)
                        {
                            // The widget is gone already.
                        }
                    }));
                }
                catch (Exception)
                {
                    // Not a GObject property: the binding stays one-way.
                }
            }
            return disposables;
        }

        /// <summary>
        /// Two-way binding: the widget property follows the view model property (now and on change),
        /// and each item of <paramref name="widgetChanged"/> writes the widget property back to the
        /// view model property.
        /// </summary>
        public static IDisposable AttachProperty<T, TEvent>(this Widget widget, ViewModelBase viewModel,
            Expression<Func<T>> widgetProperty, IObservable<TEvent> widgetChanged, Expression<Func<object>> viewModelProperty)
        {
            var disposables = new CompositeDisposable { AttachPropertyUp(widget, viewModel, widgetProperty, viewModelProperty) };
            var getter = PropertyWatch.Getter(widgetProperty);
            if (widgetChanged != null)
                disposables.Add(widgetChanged.Subscribe(_ => Down(viewModel, viewModelProperty, getter())));
            return disposables;
        }

        /// <summary>The core of the AttachPropertyUp forms: <paramref name="getter"/> gives the value for the widget.</summary>
        internal static IDisposable Up(Widget widget, ViewModelBase viewModel, LambdaExpression widgetProperty,
            LambdaExpression returnProperty, Func<object> getter)
        {
            if (widgetProperty == null) throw new ArgumentNullException(nameof(widgetProperty));
            var disposables = new CompositeDisposable();
            var alive = new WidgetLife(widget, disposables);
            void Apply()
            {
                if (!alive.IsAlive || (viewModel?.IsDisposed ?? false)) return;
                var value = getter();
                var current = SafeGet(widgetProperty);
                if (!Equals(current, ExpressionExtensions.ConvertTo(value, widgetProperty.ReturnType)))
                    widgetProperty.SetValue(value);
            }

            disposables.Add(PropertyWatch.Watch(viewModel, returnProperty, Apply));
            Synchronizer.Current.InvokeOnMainThread(Apply);
            return disposables;
        }

        private static void Down(ViewModelBase viewModel, LambdaExpression viewModelProperty, object value)
        {
            if (viewModel == null || viewModel.IsDisposed) return;
            var member = ExpressionExtensions.GetMember(viewModelProperty);
            if (member?.Member is System.Reflection.PropertyInfo property && property.GetSetMethod() == null) return;
            var current = SafeGet(viewModelProperty);
            if (Equals(current, value)) return;
            try
            {
                viewModelProperty.SetValue(value);
            }
            catch (ArgumentException)
            {
                // The view model property cannot take this value.
            }
        }

        private static object SafeGet(LambdaExpression expression)
        {
            try
            {
                return expression.Parameters.Count == 0 ? PropertyWatch.Getter(expression)() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string GtkPropertyName(string name)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]) && i > 0) builder.Append('-');
                builder.Append(char.ToLowerInvariant(name[i]));
            }
            return builder.ToString();
        }

        /// <summary>Tracks whether a widget still lives; disposes the binding when it is destroyed.</summary>
        private sealed class WidgetLife
        {
            public WidgetLife(Widget widget, CompositeDisposable binding)
            {
                if (widget == null) return;
                void OnDestroyed(object sender, System.EventArgs e)
                {
                    IsDead = true;
                    binding.Dispose();
                }

                widget.Destroyed += OnDestroyed;
                binding.Add(Disposable.Create(() => widget.Destroyed -= OnDestroyed));
                Binding = binding;
            }

            private CompositeDisposable Binding { get; }

            private bool IsDead { get; set; }

            public bool IsAlive => !IsDead && !(Binding?.IsDisposed ?? false);
        }
    }
}
