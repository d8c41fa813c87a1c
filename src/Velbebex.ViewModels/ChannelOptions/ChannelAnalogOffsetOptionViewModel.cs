/*
 * Shows and edits the channel's analog offset in the probe's unit. ChannelSettings stores the
 * offset in volts, so values are multiplied or divided by ChannelValues.ProbeGain. The allowed
 * range is the channel's volt limit scaled the same way. The step commands pass straight to the
 * channel.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Analog offset in the probe's unit: limits set by the range, values clamped and stepped.
    /// </summary>
    public class ChannelAnalogOffsetOptionViewModel : ChannelViewModelBase
    {
        public ChannelAnalogOffsetOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            Increase = new RelayCommand(() => Channel.StepAnalogOffset(+1));
            Decrease = new RelayCommand(() => Channel.StepAnalogOffset(-1));
        }

        public EngineeringNumber Offset
        {
            // Example: a stored 0.5 V with a probe gain of 10 shows as 5 in Channel.Unit.
            get => ChannelValues.Number(Channel.AnalogOffsetVolts * ChannelValues.ProbeGain(Channel), Channel.Unit);
            set
            {
                if (value == null) return;
                // This reverses the getter: entering 5 with a gain of 10 stores 0.5 V. A null
                // entry is ignored.
                Channel.AnalogOffsetVolts = value.Value / ChannelValues.ProbeGain(Channel);
            }
        }

        public Range<EngineeringNumber> Range
        {
            get
            {
                // Abs keeps the range the right way round for a negative gain: a 2 V limit with a
                // gain of -10 gives -20 to 20.
                var limit = Channel.AnalogOffsetLimitVolts * System.Math.Abs(ChannelValues.ProbeGain(Channel));
                return ChannelValues.Range(-limit, limit, Channel.Unit);
            }
        }

        public ICommand Increase { get; }

        public ICommand Decrease { get; }

        public bool IsAvailable => Channel.IsAvailable;

        public bool IsEnabled => Channel.IsEnabled;
    }
}
