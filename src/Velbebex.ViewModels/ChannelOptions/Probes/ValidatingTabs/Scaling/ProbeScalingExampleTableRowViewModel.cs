using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// One example row under the scaling equation: an input and what the equation makes of it.
    /// </summary>
    public class ProbeScalingExampleTableRowViewModel : ViewModelBase
    {
        private string _outputValue;

        public ProbeScalingExampleTableRowViewModel(double input, string inputText)
        {
            Input = input;
            InputValue = inputText;
        }

        public double Input { get; }

        public string InputValue { get; }

        public string OutputValue
        {
            get => _outputValue;
            set => SetProperty(ref _outputValue, value);
        }
    }
}
