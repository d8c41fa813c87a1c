using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Extensions;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Calls back when a property named by an expression changes. The callback runs on the GTK main
    /// thread (inline when the change happens there). Used by the binding extensions.
    /// </summary>
    public static class PropertyWatch
    {
        /// <summary>
        /// Watches the property that <paramref name="expression"/> reads, on the object that owns it
        /// (or on <paramref name="source"/> when the owner cannot be found or does not notify).
        /// </summary>
        public static IDisposable Watch(object source, LambdaExpression expression, Action onChange)
        {
            var name = expression.GetPropertyName();
            var ownerObject = expression.GetOwner(source);
            var path = expression.Parameters.Count == 0 ? ChildName(expression) : null;
            if (source is INotifyPropertyChanged sourceNotifier && path != null && !ReferenceEquals(ownerObject, source))
            {
                // "() => vm.Child.Name": follow Name on the current vm.Child, and when vm.Child itself
                // changes, move to the new child and report the change.
                var inner = new SerialDisposable { Disposable = Watch(ownerObject as INotifyPropertyChanged, name, onChange) };
                var outer = Watch(sourceNotifier, path, () =>
                {
                    if (onChange == null) return;
                    inner.Disposable = Watch(expression.GetOwner(source) as INotifyPropertyChanged, name, onChange);
                    onChange();
                });
                return new CompositeDisposable(inner, outer);
            }
            var owner = ownerObject as INotifyPropertyChanged ?? source as INotifyPropertyChanged;
            return Watch(owner, name, onChange);
        }

        /// <summary>Watches a property by name (null or empty: any property) of a notifying object.</summary>
        public static IDisposable Watch(INotifyPropertyChanged owner, string propertyName, Action onChange)
        {
            if (owner == null || onChange == null) return Disposable.Empty;
            var active = true;
            void Handler(object sender, PropertyChangedEventArgs e)
            {
                if (!active) return;
                if (!string.IsNullOrEmpty(e.PropertyName) && !string.IsNullOrEmpty(propertyName) &&
                    e.PropertyName != propertyName)
                {
                    return;
                }
                Synchronizer.Current.InvokeOnMainThread(() =>
                {
                    if (active) onChange();
                });
            }

            owner.PropertyChanged += Handler;
            return Disposable.Create(() =>
            {
                active = false;
                owner.PropertyChanged -= Handler;
            });
        }

        /// <summary>A getter for a parameterless lambda, returning null instead of throwing when a link is null.</summary>
        public static Func<object> Getter(LambdaExpression expression)
        {
            var body = expression.Body.Type.IsValueType ? Expression.Convert(expression.Body, typeof(object)) : expression.Body;
            var compiled = Expression.Lambda<Func<object>>(body).Compile();
            return () =>
            {
                try
                {
                    return compiled();
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            };
        }

        private static string ChildName(LambdaExpression expression)
        {
            var member = expression.GetMember();
            var inner = member?.Expression;
            while (inner is UnaryExpression unary) inner = unary.Operand;
            return inner is MemberExpression innerMember && innerMember.Expression is ConstantExpression == false
                ? innerMember.Member.Name
                : null;
        }
    }
}
