using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// One button of the input-range list.
    /// </summary>
    public class ChannelRangeViewModel : ChannelViewModelBase
    {
        public ChannelRangeViewModel(ChannelSettings channel, int rangeIndex)
            : base(channel)
        {
            RangeIndex = rangeIndex;
            Range = rangeIndex < channel.Ranges.Count ? ChannelValues.Range(channel.Ranges[rangeIndex]) : null;
            SelectRange = new RelayCommand(() =>
            {
                if (Channel.Mode != ChannelMode.Manual) Channel.Mode = ChannelMode.Manual;
                Channel.RangeIndex = RangeIndex;
            });
        }

        public int RangeIndex { get; }

        public Range<EngineeringNumber> Range { get; }

        public bool Selected => Channel.RangeIndex == RangeIndex;

        public bool ChannelEnabled => Channel.IsEnabled;

        public bool AutoEnabled => Channel.Mode == ChannelMode.Auto;

        /// <summary>Picks this range (and manual ranging).</summary>
        public ICommand SelectRange { get; }

        protected override void OnChannelChanged(string propertyName)
        {
            if (propertyName == nameof(ChannelSettings.RangeIndex)) RaisePropertyChanged(nameof(Selected));
            else if (propertyName == nameof(ChannelSettings.Mode)) RaisePropertiesChanged(nameof(ChannelEnabled), nameof(AutoEnabled));
        }
    }
}
