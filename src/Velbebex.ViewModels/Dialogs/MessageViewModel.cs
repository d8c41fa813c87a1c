using Velbebex.Common.Types.Messaging;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A message with one OK button: its kind (title and icon), the resource key of its text with
    /// an optional format argument, and whether the user has dismissed it.
    /// </summary>
    public class MessageViewModel : ViewModelBase
    {
        private MessageType _messageType;
        private string _messageText;
        private string _arg1;
        private bool _messageDismissed;

        public MessageViewModel(MessageType messageType, string messageText, string arg1 = null)
        {
            _messageType = messageType;
            _messageText = messageText;
            _arg1 = arg1;
        }

        public MessageType MessageType
        {
            get => _messageType;
            set => SetProperty(ref _messageType, value);
        }

        /// <summary>Resource key of the text; with Arg1 it is a format with one argument.</summary>
        public string MessageText
        {
            get => _messageText;
            set => SetProperty(ref _messageText, value);
        }

        public string Arg1
        {
            get => _arg1;
            set => SetProperty(ref _arg1, value);
        }

        public bool MessageDismissed
        {
            get => _messageDismissed;
            set => SetProperty(ref _messageDismissed, value);
        }
    }
}
