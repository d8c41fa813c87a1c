/*
 * Keeps the typed name apart from the channel's stored name: each edit is checked and written to
 * the channel only when valid, and outside renames update the entry.
 */
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The channel's name as typed; an invalid name is kept in the entry (red border) but not applied.
    /// </summary>
    public class ChannelNameViewModel : ChannelViewModelBase
    {
        private string _channelName;

        public ChannelNameViewModel(ChannelSettings channel)
            : base(channel)
        {
            _channelName = channel.Name;
        }

        public string ChannelName
        {
            get => _channelName;
            set
            {
                // Null is stored as an empty string; an unchanged value stops here without raising
                // anything.
                if (!SetProperty(ref _channelName, value ?? string.Empty)) return;
                RaisePropertyChanged(nameof(IsValid));
                if (IsValid) Channel.Name = _channelName;
            }
        }

        public bool IsValid => ChannelSettings.IsValidName(_channelName);

        protected override void OnChannelChanged(string propertyName)
        {
            // An entry holding an invalid name is left as typed, so an outside rename does not
            // overwrite the user's unfinished text.
            if (propertyName == nameof(ChannelSettings.Name) && Channel.Name != _channelName && IsValid) ChannelName = Channel.Name;
        }
    }
}
