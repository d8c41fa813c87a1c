/*
 * Drives a channel's low-pass filter: two commands switch it on and off, and two step the cutoff
 * through a 1-2-5 sequence with StepOneTwoFive, which the k-factor editor also calls. Threshold
 * converts the cutoff to and from an engineering number in hertz.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The low-pass filter of the channel: on/off and its cutoff frequency (1-2-5 steps).
    /// </summary>
    public class ChannelLowPassFilterOptionViewModel : ChannelViewModelBase
    {
        public ChannelLowPassFilterOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            On = new RelayCommand(() => Channel.LowPassEnabled = true);
            Off = new RelayCommand(() => Channel.LowPassEnabled = false);
            Increase = new RelayCommand(() => Channel.LowPassCutoffHz = StepOneTwoFive(Channel.LowPassCutoffHz, +1));
            Decrease = new RelayCommand(() => Channel.LowPassCutoffHz = StepOneTwoFive(Channel.LowPassCutoffHz, -1));
        }

        public ICommand On { get; }

        public ICommand Off { get; }

        public ICommand Increase { get; }

        public ICommand Decrease { get; }

        public bool Enabled => Channel.LowPassEnabled;

        public bool Disabled => !Channel.LowPassEnabled;

        public bool IsAvailable => Channel.IsAvailable && Channel.IsEnabled;

        public EngineeringNumber Threshold
        {
            get => ChannelValues.Number(Channel.LowPassCutoffHz, "Hz");
            set
            {
                // A null value from the editor leaves the cutoff unchanged.
                if (value != null) Channel.LowPassCutoffHz = value.Value;
            }
        }

        public Range<EngineeringNumber> Range => ChannelValues.Range(1, 1e8, "Hz");

        /// <summary>The next value of the 1-2-5 sequence up or down from <paramref name="value"/>.</summary>
        public static double StepOneTwoFive(double value, int direction)
        {
            // The decade is the power of ten at or below value; the small added term keeps a value
            // such as 1000 in its own decade when Log10 returns slightly under the whole number.
            // Values at or below zero are treated as 1e-12.
            var decade = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(System.Math.Max(value, 1e-12)) + 1e-9));
            var steps = new[] { 1.0, 2.0, 5.0, 10.0 };
            if (direction > 0)
            {
                foreach (var s in steps)
                {
                    // The tolerance makes an exact step count as equal, so 20 steps up to 50
                    // rather than staying at 20, and 7 steps up to 10.
                    if (s * decade > value * (1 + 1e-9)) return s * decade;
                }

                return 20 * decade;
            }

            for (var i = steps.Length - 1; i >= 0; i--)
            {
                if (steps[i] * decade < value * (1 - 1e-9)) return steps[i] * decade;
            }

            // Reached when value is the lowest step of its decade: 100 has decade 100, no step
            // from 100 to 1000 lies below it, so the result is 50.
            return 0.5 * decade;
        }
    }
}
