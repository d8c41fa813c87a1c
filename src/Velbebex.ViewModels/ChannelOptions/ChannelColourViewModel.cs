/*
 * Converts the channel's stored colour to and from Color through ChannelValues for a colour
 * picker.
 */
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The channel's trace colour.
    /// </summary>
    public class ChannelColourViewModel : ChannelViewModelBase
    {
        public ChannelColourViewModel(ChannelSettings channel)
            : base(channel)
        {
        }

        public Color Colour
        {
            get => ChannelValues.ToColor(Channel.Colour);
            set => Channel.Colour = ChannelValues.FromColor(value);
        }

        protected override void OnChannelChanged(string propertyName)
        {
            // Only a change named Colour raises Colour. This override does not call the base
            // handler, so no other channel change is forwarded from here.
            if (propertyName == nameof(ChannelSettings.Colour)) RaisePropertyChanged(nameof(Colour));
        }
    }
}
