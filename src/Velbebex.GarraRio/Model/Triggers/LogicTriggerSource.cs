using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Triggers
{
    /// <summary>
    /// One source of a logic trigger: whether it takes part, and its level or window condition.
    /// </summary>
    public class LogicTriggerSource : ViewModelBase
    {
        private bool _included;
        private bool _isWindow;
        private double _threshold1;
        private double _threshold2 = 1.0;
        private double _hysteresis = 0.05;

        public LogicTriggerSource(string name, bool isDigital = false)
        {
            Name = name;
            IsDigital = isDigital;
        }

        /// <summary>Channel name, e.g. "A".</summary>
        public string Name { get; }

        /// <summary>Digital sources are compared with the digital threshold as a level only.</summary>
        public bool IsDigital { get; }

        public bool Included { get => _included; set => SetProperty(ref _included, value); }

        /// <summary>True: the condition holds inside the window between the two thresholds.</summary>
        public bool IsWindow { get => _isWindow; set => SetProperty(ref _isWindow, value); }

        public double Threshold1 { get => _threshold1; set => SetProperty(ref _threshold1, value); }

        public double Threshold2 { get => _threshold2; set => SetProperty(ref _threshold2, value); }

        public double Hysteresis { get => _hysteresis; set => SetProperty(ref _hysteresis, value < 0 ? 0 : value); }
    }
}
