/*
 * Shows questions and plain messages through services looked up in the IoC container on each call;
 * when a service isn't registered, that dialog is skipped. ShowConfirmation keeps, for the life of
 * this instance, the ids the user answered yes to with the box ticked, and for those ids it runs
 * yesAction at once. ShowMessage shows either a yes/no question that reports its answer through
 * the callback, or a localised message box followed by answered(true).
 */
using System;
using System.Collections.Generic;
using Velbebex.Common.Types.Messaging;
using Velbebex.Helpers.Messaging;
using Velbebex.Interfaces.UI;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.Services.Messaging
{
    /// <summary>
    /// The <see cref="IMessageService"/>: questions go through the <see cref="IDialogService"/> as a
    /// <see cref="ConfirmationViewModel"/>, plain messages through the <see cref="IMessageBoxService"/>.
    /// A question the user asked not to see again is answered yes without being shown.
    /// </summary>
    public class MessageService : IMessageService
    {
        private readonly object _sync = new object();
        /// <summary>
        /// Ids are only ever added, after a yes with the box ticked, and are kept in memory only.
        /// </summary>
        private readonly HashSet<string> _suppressed = new HashSet<string>();

        public void ShowConfirmation(string id, string messageKey, DoNotDisplayAgainOption option, Action yesAction)
        {
            // The lock covers only this check; the modal dialog below runs outside it.
            lock (_sync)
            {
                if (id != null && _suppressed.Contains(id))
                {
                    yesAction?.Invoke();
                    return;
                }
            }

            var offerBox = option == DoNotDisplayAgainOption.EnableFeedback;
            var viewModel = new ConfirmationViewModel(MessageType.Question.ToResourceString(), messageKey, offerBox, yesAction);
            Resolve<IDialogService>()?.ShowModal(viewModel);
            // An id is suppressed only when the box was offered and ticked, the answer was yes,
            // and the id is not null.
            if (offerBox && viewModel.DisplayAgainAnswer && viewModel.Answered == true && id != null)
            {
                lock (_sync)
                {
                    _suppressed.Add(id);
                }
            }
        }

        public void ShowMessage(MessageType type, string titleKey, string messageKey, bool isConfirmation, Action<bool> answered)
        {
            if (isConfirmation)
            {
                var viewModel = new ConfirmationViewModel(titleKey ?? type.ToResourceString(), messageKey, false,
                    () => answered?.Invoke(true), () => answered?.Invoke(false));
                Resolve<IDialogService>()?.ShowModal(viewModel);
                // Answered stays null when the dialog closed without yes or no, and the caller is
                // then told false.
                if (viewModel.Answered == null)
                {
                    answered?.Invoke(false);
                }
                return;
            }

            var localizer = Resolve<Localizer>();
            var title = localizer?.GetString(titleKey ?? type.ToResourceString()) ?? titleKey;
            var message = localizer?.GetString(messageKey) ?? messageKey;
            Resolve<IMessageBoxService>()?.Show(message, title);
            // The callback gets true even when no message box service was registered and nothing
            // was shown.
            answered?.Invoke(true);
        }

        /// <summary>
        /// IsRegistered is checked first, so a missing registration gives null instead of a call to
        /// Resolve.
        /// </summary>
        private static T Resolve<T>() where T : class =>
            VelbebexIoC.Default.IsRegistered<T>() ? VelbebexIoC.Default.Resolve<T>() : null;
    }
}
