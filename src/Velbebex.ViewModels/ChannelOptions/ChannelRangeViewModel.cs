/*
 * One range button bound to a channel, working on either the input ranges or the
 * frequency-counting ranges, as chosen by the flag given at construction. It works out its
 * displayed range once, selects by writing the matching index, and raises Selected and the mode
 * flags as the channel reports changes.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// One button of the input-range list, or of the frequency ranges of a frequency-counting channel.
    /// </summary>
    public class ChannelRangeViewModel : ChannelViewModelBase
    {
        private readonly bool _frequency;

        public ChannelRangeViewModel(ChannelSettings channel, int rangeIndex, bool frequency = false)
            : base(channel)
        {
            RangeIndex = rangeIndex;
            _frequency = frequency;
            // Frequency ranges run from zero to the table entry at the index; an input-range index
            // past the channel's ranges gives a null Range.
            Range = frequency ? ChannelValues.Range(0, ChannelSettings.FrequencyRangesHz[rangeIndex], "Hz")
                : rangeIndex < channel.Ranges.Count ? ChannelValues.Range(channel.Ranges[rangeIndex]) : null;
            SelectRange = new RelayCommand(() =>
            {
                if (_frequency)
                {
                    Channel.FrequencyRangeIndex = RangeIndex;
                    return;
                }

                // Manual mode is set before the index, so picking an input range also ends auto
                // ranging.
                if (Channel.Mode != ChannelMode.Manual) Channel.Mode = ChannelMode.Manual;
                Channel.RangeIndex = RangeIndex;
            });
        }

        public int RangeIndex { get; }

        public Range<EngineeringNumber> Range { get; }

        public bool Selected => (_frequency ? Channel.FrequencyRangeIndex : Channel.RangeIndex) == RangeIndex;

        public bool ChannelEnabled => Channel.IsEnabled;

        public bool AutoEnabled => Channel.Mode == ChannelMode.Auto;

        /// <summary>Picks this range (and manual ranging).</summary>
        public ICommand SelectRange { get; }

        protected override void OnChannelChanged(string propertyName)
        {
            // ChannelEnabled and AutoEnabled are re-raised only on a mode change.
            if (propertyName == nameof(ChannelSettings.RangeIndex) || propertyName == nameof(ChannelSettings.FrequencyRangeIndex)) RaisePropertyChanged(nameof(Selected));
            else if (propertyName == nameof(ChannelSettings.Mode)) RaisePropertiesChanged(nameof(ChannelEnabled), nameof(AutoEnabled));
        }
    }
}
