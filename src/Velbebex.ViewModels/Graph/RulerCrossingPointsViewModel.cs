using Velbebex.ViewModels.CaptureSupport;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// Where one trace crosses the two time rulers: the value at each ruler and their difference,
    /// shown in the trace's colour. The rulers measurement fills one per trace.
    /// </summary>
    public class RulerCrossingPointsViewModel : ViewModelBase
    {
        private EngineeringNumber _first;
        private EngineeringNumber _second;
        private Color _colour;
        private bool _isVisible = true;
        private int _significantFigures = 3;

        public EngineeringNumber First
        {
            get => _first;
            set
            {
                if (SetProperty(ref _first, value)) RaisePropertyChanged(nameof(Difference));
            }
        }

        public EngineeringNumber Second
        {
            get => _second;
            set
            {
                if (SetProperty(ref _second, value)) RaisePropertyChanged(nameof(Difference));
            }
        }

        /// <summary>Second minus first; null until both are known.</summary>
        public virtual EngineeringNumber Difference =>
            _first == null || _second == null ? null : Engineering.Create(_second.Value - (double)_first.Value, _second.Unit);

        public Color Colour
        {
            get => _colour;
            set => SetProperty(ref _colour, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public int SignificantFigures
        {
            get => _significantFigures;
            set => SetProperty(ref _significantFigures, value);
        }
    }
}
