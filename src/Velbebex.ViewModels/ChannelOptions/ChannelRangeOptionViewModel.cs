using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The input-range list: the device's ranges scaled by the probe, or the frequency ranges while
    /// the channel counts frequency. The whole list is replaced when the probe (and so the range
    /// list) changes or frequency counting is switched.
    /// </summary>
    public class ChannelRangeOptionViewModel : ChannelViewModelBase
    {
        private ObservableCollection<ChannelRangeViewModel> _rangeList;

        public ChannelRangeOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            _rangeList = Build();
        }

        public ObservableCollection<ChannelRangeViewModel> RangeList
        {
            get => _rangeList;
            private set => SetProperty(ref _rangeList, value);
        }

        /// <summary>Grid column of the first range button.</summary>
        public int Index => 0;

        private ObservableCollection<ChannelRangeViewModel> Build() => Channel.FrequencyCounting
            ? new ObservableCollection<ChannelRangeViewModel>(Enumerable.Range(0, ChannelSettings.FrequencyRangesHz.Length).Select(i => new ChannelRangeViewModel(Channel, i, true)))
            : new ObservableCollection<ChannelRangeViewModel>(Enumerable.Range(0, Channel.Ranges.Count).Select(i => new ChannelRangeViewModel(Channel, i)));

        protected override void OnChannelChanged(string propertyName)
        {
            if (propertyName != nameof(ChannelSettings.Ranges) && propertyName != nameof(ChannelSettings.FrequencyCounting)) return;
            var old = _rangeList;
            RangeList = Build();
            foreach (var vm in old) vm.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var vm in _rangeList) vm.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
