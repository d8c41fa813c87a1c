using System;
using System.Windows.Input;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A yes/no question (localisation keys for the header and the message), optionally with a
    /// "do not display again" box. Yes and No run their actions and finish the dialog; Cancel
    /// (closing the dialog) finishes it without an answer.
    /// </summary>
    public class ConfirmationViewModel : MessageViewModelBase
    {
        private readonly Action _yes;
        private readonly Action _no;
        private bool _displayAgainAnswer;

        public ConfirmationViewModel(string dialogHeader, string message, bool displayAgain, Action yes, Action no = null)
            : base(dialogHeader, message)
        {
            DisplayAgain = displayAgain;
            _yes = yes;
            _no = no;
            Yes = new RelayCommand(() => Answer(true));
            No = new RelayCommand(() => Answer(false));
            Cancel = new RelayCommand(() => Finish());
        }

        /// <summary>The localisation key of the dialog's header.</summary>
        public string DialogHeader => Title;

        /// <summary>Whether the dialog offers the "do not display again" box.</summary>
        public bool DisplayAgain { get; }

        /// <summary>Whether the user ticked "do not display again".</summary>
        public bool DisplayAgainAnswer
        {
            get => _displayAgainAnswer;
            set => SetProperty(ref _displayAgainAnswer, value);
        }

        /// <summary>The answer: true for yes, false for no, null while there is none (or on cancel).</summary>
        public bool? Answered { get; private set; }

        public ICommand Yes { get; }

        public ICommand No { get; }

        public ICommand Cancel { get; }

        private void Answer(bool yes)
        {
            if (HasFinished)
            {
                return;
            }

            Answered = yes;
            Finish();
            (yes ? _yes : _no)?.Invoke();
        }
    }
}
