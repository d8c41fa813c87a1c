using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;

namespace Velbebex.MVVM.Binding
{
    /// <summary>
    /// A binding between a widget property and a view model property, set up when it is built and
    /// ended by <see cref="Dispose"/> (or when the widget is destroyed). Up (view model to widget): the
    /// widget property gets the view model value, passed through <see cref="ConvertUpFunc"/> when set,
    /// first on the next main-loop pass (so that the converters set in an object initializer apply)
    /// and then on each change. Down (widget to view model): each item of the widget's change
    /// observable writes the widget value back, passed through <see cref="ConvertDownFunc"/> when set.
    /// </summary>
    public sealed class BindingSpec<TWidget, T> : IDisposable where TWidget : Widget
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly Expression<Func<T>> _widgetProperty;
        private readonly Expression<Func<object>> _viewModelProperty;
        private readonly ViewModelBase _viewModel;
        private readonly Func<object> _viewModelGetter;
        private readonly Func<object> _widgetGetter;
        private bool _updating;

        public BindingSpec(TWidget widget, Expression<Func<T>> widgetProperty, IObservable<object> widgetChanged,
            ViewModelBase viewModel, Expression<Func<object>> viewModelProperty, BindingDirection direction)
        {
            Widget = widget;
            Direction = direction;
            _widgetProperty = widgetProperty ?? throw new ArgumentNullException(nameof(widgetProperty));
            _viewModelProperty = viewModelProperty ?? throw new ArgumentNullException(nameof(viewModelProperty));
            _viewModel = viewModel;
            _viewModelGetter = PropertyWatch.Getter(viewModelProperty);
            _widgetGetter = PropertyWatch.Getter(widgetProperty);

            if (widget != null)
            {
                void OnDestroyed(object sender, System.EventArgs e) => Dispose();
                widget.Destroyed += OnDestroyed;
                _disposables.Add(Disposable.Create(() => widget.Destroyed -= OnDestroyed));
            }

            if (direction != BindingDirection.OneWayToSource)
            {
                _disposables.Add(PropertyWatch.Watch(viewModel, viewModelProperty, UpdateWidget));
                _disposables.Add(Synchronizer.Current.MainScheduler.Schedule(UpdateWidget));
            }

            if (direction != BindingDirection.OneWay && widgetChanged != null)
                _disposables.Add(widgetChanged.Subscribe(_ => UpdateViewModel()));
        }

        /// <summary>The bound widget.</summary>
        public TWidget Widget { get; }

        /// <summary>Which way values go.</summary>
        public BindingDirection Direction { get; }

        /// <summary>Makes the widget value from (the widget property's type, the view model value).</summary>
        public Func<Type, object, T> ConvertUpFunc { get; set; }

        /// <summary>Makes the view model value from (the view model property's type, the widget value).</summary>
        public Func<Type, T, object> ConvertDownFunc { get; set; }

        /// <summary>Whether the binding has ended.</summary>
        public bool IsDisposed => _disposables.IsDisposed;

        /// <summary>Writes the view model value into the widget now.</summary>
        public void UpdateWidget()
        {
            if (IsDisposed || _updating || (_viewModel?.IsDisposed ?? false)) return;
            var value = _viewModelGetter();
            object converted = ConvertUpFunc != null ? ConvertUpFunc(typeof(T), value) : ExpressionExtensions.ConvertTo(value, typeof(T));
            if (Equals(_widgetGetter(), converted)) return;
            _updating = true;
            try
            {
                _widgetProperty.SetValue(converted);
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>Writes the widget value into the view model now.</summary>
        public void UpdateViewModel()
        {
            if (IsDisposed || _updating || _viewModel == null || _viewModel.IsDisposed) return;
            var value = _widgetGetter();
            var type = _viewModelProperty.Body is UnaryExpression unary ? unary.Operand.Type : _viewModelProperty.Body.Type;
            var converted = ConvertDownFunc != null ? ConvertDownFunc(type, value is T typed ? typed : default) : value;
            _updating = true;
            try
            {
                _viewModelProperty.SetValue(converted);
            }
            catch (ArgumentException)
            {
                // The view model property cannot take this value.
            }
            finally
            {
                _updating = false;
            }
        }

        public void Dispose() => _disposables.Dispose();
    }
}
