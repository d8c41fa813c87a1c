using System;
using System.Reactive.Disposables;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// A splitter between two columns (horizontal axis) or two rows (vertical axis) of a viewport
    /// grid, at <see cref="AxisRatioValue"/> (0..1 of the grid), bounded by its neighbours.
    /// </summary>
    public class ViewportGridSplitterViewModel : ViewModelBase
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private double _axisRatioValue;
        private double _lowerValue;
        private double _upperValue = 1;
        private bool _canDrag = true;

        public ViewportGridSplitterViewModel(int index, bool isHorizontal, double ratio)
        {
            Index = index;
            IsHorizontal = isHorizontal;
            _axisRatioValue = ratio;
            UserSetRatioManually = new RelayCommand(() => IsUserSet = true);
        }

        /// <summary>Position among the splitters of its axis (0 = first).</summary>
        public int Index { get; }

        /// <summary>True for a splitter between columns (it moves along the horizontal axis).</summary>
        public bool IsHorizontal { get; }

        public double AxisRatioValue
        {
            get => _axisRatioValue;
            set
            {
                value = Math.Max(_lowerValue, Math.Min(_upperValue, value));
                if (SetProperty(ref _axisRatioValue, value)) RatioChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The previous splitter's ratio, or 0.</summary>
        public double LowerValue
        {
            get => _lowerValue;
            set => SetProperty(ref _lowerValue, value);
        }

        /// <summary>The next splitter's ratio, or 1.</summary>
        public double UpperValue
        {
            get => _upperValue;
            set => SetProperty(ref _upperValue, value);
        }

        public bool CanDrag
        {
            get => _canDrag;
            set => SetProperty(ref _canDrag, value);
        }

        /// <summary>True once the user has dragged this splitter.</summary>
        public bool IsUserSet { get; private set; }

        public ICommand UserSetRatioManually { get; }

        /// <summary>Raised after <see cref="AxisRatioValue"/> changes.</summary>
        public event EventHandler RatioChanged;

        /// <summary>Keeps a subscription until this view model is disposed.</summary>
        public void ShouldDispose(IDisposable disposable)
        {
            if (disposable != null) _disposables.Add(disposable);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
