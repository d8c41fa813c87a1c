/*
 * Extension methods that map a message type to the resource key of its title and of its 40x40
 * icon.
 */
using Velbebex.Common.Types.Messaging;

namespace Velbebex.Helpers.Messaging
{
    /// <summary>Resource keys of the title and the icon of each kind of message.</summary>
    public static class ModalMessageLocalisations
    {
        public static string ToResourceString(this MessageType type)
        {
            switch (type)
            {
                case MessageType.Warning: return "Messages.Title.Warning";
                case MessageType.Error: return "Messages.Title.Error";
                case MessageType.Question: return "Messages.Title.Question";
                case MessageType.Alert: return "Messages.Title.Alert";
                case MessageType.MessageBox: return "Messages.Title.Message";
                // Any type not listed here, including ones added later, falls back to the
                // information title.
                default: return "Messages.Title.Information";
            }
        }

        public static string ToImageResourceString(this MessageType type)
        {
            switch (type)
            {
                case MessageType.Warning: return "IconsImages.Message_Warning_alpha_40x40";
                case MessageType.Error: return "IconsImages.Message_Error_alpha_40x40";
                case MessageType.Question: return "IconsImages.Message_Question_alpha_40x40";
                case MessageType.Alert: return "IconsImages.Message_Alert_alpha_40x40";
                // MessageBox has its own title key but no icon case, so it shows the information
                // icon.
                default: return "IconsImages.Message_Information_alpha_40x40";
            }
        }
    }
}
