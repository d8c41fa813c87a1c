using System;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.Interfaces.UI.UIMessages
{
    /// <summary>Modal messages and yes/no confirmations named by localisation keys.</summary>
    public interface IMessageService
    {
        /// <summary>
        /// Asks the question <paramref name="messageKey"/>; <paramref name="yesAction"/> runs on yes.
        /// <paramref name="id"/> names the question, so that "do not display again" is remembered per question.
        /// </summary>
        void ShowConfirmation(string id, string messageKey, DoNotDisplayAgainOption option, Action yesAction);

        /// <summary>
        /// Shows a message with the title <paramref name="titleKey"/>. With <paramref name="isConfirmation"/> it is
        /// a yes/no question and <paramref name="answered"/> gets the answer (false on cancel); otherwise it gets true
        /// once the message is closed.
        /// </summary>
        void ShowMessage(MessageType type, string titleKey, string messageKey, bool isConfirmation, Action<bool> answered);
    }
}
