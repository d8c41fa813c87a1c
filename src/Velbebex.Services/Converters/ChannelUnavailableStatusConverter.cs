/*
 * Maps a channel's blocked flags to the resource ids of its context-help message and of its tile
 * icon.
 */
using Velbebex.GarraRio.Reactive.Channels;

namespace Velbebex.Services.Converters
{
    /// <summary>
    /// The context-help message and icon shown on a channel tile that is blocked.
    /// </summary>
    public static class ChannelUnavailableStatusConverter
    {
        public static string GetMessageResourceId(ChannelUnavailableStatus status)
        {
            // Soft is tested first, so a status with both flags gets the soft message but the lock
            // icon. With neither flag the message id is empty and the icon is the info button.
            if ((status & ChannelUnavailableStatus.Soft) == ChannelUnavailableStatus.Soft) return "ContextHelp.ChannelSoftBlocked";
            if ((status & ChannelUnavailableStatus.Hard) == ChannelUnavailableStatus.Hard) return "ContextHelp.ChannelHardBlocked";
            return string.Empty;
        }

        public static string GetIconResourceId(ChannelUnavailableStatus status) =>
            (status & ChannelUnavailableStatus.Hard) == ChannelUnavailableStatus.Hard
                ? "IconsImages.General_Lock_alpha_64x64"
                : "IconsImages.General_InfoButton_alpha_40x40";
    }
}
