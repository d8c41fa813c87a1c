using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Base of the dialogs that carry a message: a title and message (localisation keys), and
    /// whether the dialog has finished, after which it is not shown (or closes when shown).
    /// </summary>
    public abstract class MessageViewModelBase : ViewModelBase
    {
        private string _title;
        private string _message;
        private bool _hasFinished;

        protected MessageViewModelBase(string title = null, string message = null)
        {
            _title = title;
            _message = message;
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public bool HasFinished
        {
            get => _hasFinished;
            protected set => SetProperty(ref _hasFinished, value);
        }

        /// <summary>Marks the dialog finished.</summary>
        public virtual void Finish()
        {
            HasFinished = true;
        }
    }
}
