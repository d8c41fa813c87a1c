using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// One channel's entry in the lower-left channel toolbar; its view shows the channel tile.
    /// </summary>
    public class ChannelOptionsViewModel : ViewModelBase
    {
        public ChannelOptionsViewModel(ChannelSettingsModel model, int channelIndex)
        {
            Channel = model.Channels[channelIndex];
            ChannelGroupViewModel = new ChannelGroupViewModel(model, Channel);
        }

        public ChannelSettings Channel { get; }

        public ChannelGroupViewModel ChannelGroupViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ChannelGroupViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
