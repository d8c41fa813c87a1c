/*
 * One channel's connect-detect light: a fixed channel letter and a status that starts Unavailable
 * until the owner judges a buffer.
 */
using Velbebex.Common.Types.ConnectDetect;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ConnectDetect
{
    /// <summary>One channel's connect-detect light: its letter and whether the probe touches a signal.</summary>
    public class ConnectDetectChannelIndicatorViewModel : ViewModelBase
    {
        private ChannelConnectDetectStatus _status = ChannelConnectDetectStatus.Unavailable;

        public ConnectDetectChannelIndicatorViewModel(char channelLetter)
        {
            ChannelLetter = channelLetter;
        }

        public char ChannelLetter { get; }

        public ChannelConnectDetectStatus Status
        {
            get => _status;
            // SetProperty raises a change only when the status differs, so an unchanged status
            // from each buffer does not notify.
            set => SetProperty(ref _status, value);
        }
    }
}
