using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.ChannelSetup
{
    /// <summary>
    /// One channel of the channel-setup confirmation: the range and probe it will get.
    /// </summary>
    public class ChannelItemViewModel : ViewModelBase
    {
        public ChannelItemViewModel(string channelName, string rangeMin, string rangeMax, string probeName)
        {
            ChannelName = channelName;
            RangeMin = rangeMin;
            RangeMax = rangeMax;
            ProbeName = probeName;
        }

        public string ChannelName { get; }

        public string RangeMin { get; }

        public string RangeMax { get; }

        public string ProbeName { get; }
    }
}
