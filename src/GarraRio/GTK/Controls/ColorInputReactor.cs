using System;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using System.Reflection;
using Velbebex.Common.Controls;
using Velbebex.Common.Types.Drawing;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// Writes each colour put into Input to the view model property that the expression names,
    /// when it differs from the value there.
    /// </summary>
    public class ColorInputReactor<TViewModel> : IColorReactor
    {
        private readonly TViewModel _viewModel;
        private readonly PropertyInfo _property;
        private readonly Subject<Color> _input = new Subject<Color>();
        private readonly IDisposable _subscription;

        public ColorInputReactor(TViewModel viewModel, Expression<Func<TViewModel, Color>> valueExpression)
        {
            _viewModel = viewModel;
            var body = valueExpression.Body as MemberExpression ?? (valueExpression.Body as UnaryExpression)?.Operand as MemberExpression;
            _property = body?.Member as PropertyInfo ?? throw new ArgumentException("The expression must name a property.", nameof(valueExpression));
            _subscription = _input.Subscribe(Write);
        }

        public ISubject<Color> Input => _input;

        private void Write(Color color)
        {
            if (!_property.CanWrite) return;
            if (_property.GetValue(_viewModel) is Color current && current.Equals(color)) return;
            _property.SetValue(_viewModel, color);
        }

        /// <summary>
        /// Each colour is written as soon as it arrives, so there is no pending input to drop.
        /// </summary>
        public void Reset()
        {
        }

        public void Dispose()
        {
            _subscription.Dispose();
            _input.Dispose();
        }
    }
}
