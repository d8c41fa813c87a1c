namespace Velbebex.Common.Types.Messaging
{
    /// <summary>The kind of a message shown to the user; it picks the title and the icon.</summary>
    public enum MessageType
    {
        Information,
        Warning,
        Error,
        Question,
        Alert,
        MessageBox
    }
}
