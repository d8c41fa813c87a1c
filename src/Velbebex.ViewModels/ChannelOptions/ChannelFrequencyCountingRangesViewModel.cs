/*
 * Edits the lower and upper frequency-counting thresholds and the input range they are measured
 * against. The threshold commands nudge the channel values by a step derived from the current
 * range. The range commands step the range index. A range change makes the class rewrite both
 * thresholds through their setters. Both threshold ranges are the same as the input range, so the
 * range limits alone do not keep the two thresholds apart.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The thresholds of frequency counting and the input range they sit in. The upper threshold
    /// stays above the lower, both inside the input range.
    /// </summary>
    public class ChannelFrequencyCountingRangesViewModel : ChannelViewModelBase
    {
        public ChannelFrequencyCountingRangesViewModel(ChannelSettings channel)
            : base(channel)
        {
            // Step is read when a command executes, so each press uses the range that is current
            // at that moment.
            IncreaseUpperThresholdValue = new RelayCommand(() => Channel.FrequencyUpperThreshold += Step);
            DecreaseUpperThresholdValue = new RelayCommand(() => Channel.FrequencyUpperThreshold -= Step);
            IncreaseLowerThresholdValue = new RelayCommand(() => Channel.FrequencyLowerThreshold += Step);
            DecreaseLowerThresholdValue = new RelayCommand(() => Channel.FrequencyLowerThreshold -= Step);
            // Stepping the range changes RangeIndex, which brings the thresholds through the
            // rewrite in OnChannelChanged.
            IncreaseInputRange = new RelayCommand(() => Channel.StepRange(+1));
            DecreaseInputRange = new RelayCommand(() => Channel.StepRange(-1));
        }

        /// <summary>
        /// Step is a fiftieth of the range span: a range of -5 V to 5 V gives 0.2 per press. With
        /// no current range, the step is 0.1.
        /// </summary>
        private double Step => Channel.CurrentRange == null ? 0.1 : (Channel.CurrentRange.Max - Channel.CurrentRange.Min) / 50;

        public bool IsEnabled => Channel.FrequencyCounting;

        public Range<EngineeringNumber> InputRange => ChannelValues.Range(Channel.CurrentRange);

        public EngineeringNumber UpperThresholdValue
        {
            get => ChannelValues.Number(Channel.FrequencyUpperThreshold, Channel.Unit);
            set
            {
                // Null entries are ignored, here and for the lower threshold.
                if (value != null) Channel.FrequencyUpperThreshold = value.Value;
            }
        }

        public EngineeringNumber LowerThresholdValue
        {
            get => ChannelValues.Number(Channel.FrequencyLowerThreshold, Channel.Unit);
            set
            {
                if (value != null) Channel.FrequencyLowerThreshold = value.Value;
            }
        }

        public Range<EngineeringNumber> UpperThresholdRange => ChannelValues.Range(Channel.CurrentRange);

        public Range<EngineeringNumber> LowerThresholdRange => ChannelValues.Range(Channel.CurrentRange);

        public ICommand IncreaseUpperThresholdValue { get; }

        public ICommand DecreaseUpperThresholdValue { get; }

        public ICommand IncreaseLowerThresholdValue { get; }

        public ICommand DecreaseLowerThresholdValue { get; }

        public ICommand IncreaseInputRange { get; }

        public ICommand DecreaseInputRange { get; }

        protected override void OnChannelChanged(string propertyName)
        {
            // Only changes to the range index or the range list trigger the rewrite. If the
            // threshold setters raise their own changes, those names fail this test, so the
            // handler does not loop. The thresholds are rewritten before the base handler runs.
            if (propertyName == nameof(ChannelSettings.RangeIndex) || propertyName == nameof(ChannelSettings.Ranges))
            {
                // Keep both thresholds inside the new range.
                Channel.FrequencyLowerThreshold = Channel.FrequencyLowerThreshold;
                Channel.FrequencyUpperThreshold = Channel.FrequencyUpperThreshold;
            }

            base.OnChannelChanged(propertyName);
        }
    }
}
