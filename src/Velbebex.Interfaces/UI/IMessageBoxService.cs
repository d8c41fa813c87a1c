using Velbebex.Common.Types.Platform;

namespace Velbebex.Interfaces.UI
{
    /// <summary>Plain message boxes for messages that have no view model of their own.</summary>
    public interface IMessageBoxService
    {
        /// <summary>Shows the message and returns the button pressed.</summary>
        DialogResults Show(string message, string caption);

        /// <summary>Asks a yes/no question; Yes or No.</summary>
        DialogResults AskYesNo(string message, string caption);
    }
}
