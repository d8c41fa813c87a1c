using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Annotations
{
    /// <summary>
    /// A text note on the graph: its text, its place as proportions of the drawing area, its size
    /// in pixels, and Delete, which takes it off the graph it belongs to.
    /// </summary>
    public class TextAnnotationViewModel : ViewModelBase
    {
        public const double DefaultWidth = 160;
        public const double DefaultHeight = 40;

        private readonly ICollection<TextAnnotationViewModel> _owner;
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private readonly List<IObserver<RectangleF>> _boundsObservers = new List<IObserver<RectangleF>>();
        private string _value;
        private double _proportionalX;
        private double _proportionalY;
        private double _absoluteWidth = DefaultWidth;
        private double _absoluteHeight = DefaultHeight;
        private RectangleF _bounds;

        /// <param name="owner">The graph's annotations, which Delete removes this one from.</param>
        public TextAnnotationViewModel(ICollection<TextAnnotationViewModel> owner, string value = "",
            double proportionalX = 0.5, double proportionalY = 0.5)
        {
            _owner = owner;
            _value = value ?? string.Empty;
            _proportionalX = proportionalX;
            _proportionalY = proportionalY;
            DeleteAnnotation = new RelayCommand(() => _owner?.Remove(this));
        }

        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value ?? string.Empty);
        }

        /// <summary>The horizontal place, 0 (left) to 1 (right) of the drawing area.</summary>
        public double ProportionalX
        {
            get => _proportionalX;
            set => SetProperty(ref _proportionalX, Math.Max(0, Math.Min(1, value)));
        }

        /// <summary>The vertical place, 0 (top) to 1 (bottom) of the drawing area.</summary>
        public double ProportionalY
        {
            get => _proportionalY;
            set => SetProperty(ref _proportionalY, Math.Max(0, Math.Min(1, value)));
        }

        public double AbsoluteWidth
        {
            get => _absoluteWidth;
            set => SetProperty(ref _absoluteWidth, Math.Max(0, value));
        }

        public double AbsoluteHeight
        {
            get => _absoluteHeight;
            set => SetProperty(ref _absoluteHeight, Math.Max(0, value));
        }

        /// <summary>The drawing area the note sits on, in pixels; observers given to <see cref="ShouldDispose"/> hear its changes.</summary>
        public RectangleF Bounds
        {
            get => _bounds;
            set
            {
                if (!SetProperty(ref _bounds, value)) return;
                foreach (var observer in _boundsObservers.ToArray()) observer.OnNext(value);
            }
        }

        public ICommand DeleteAnnotation { get; }

        /// <summary>Disposes the object with this view model; an observer of bounds also hears <see cref="Bounds"/>.</summary>
        public void ShouldDispose(IDisposable disposable)
        {
            if (disposable == null) return;
            _disposables.Add(disposable);
            if (disposable is IObserver<RectangleF> observer) _boundsObservers.Add(observer);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _boundsObservers.Clear();
                foreach (var disposable in _disposables) disposable.Dispose();
                _disposables.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
