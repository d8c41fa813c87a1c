using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A wait with no measurable progress: title and message keys, Finish when the work is done,
    /// and a cancel command that asks the work to stop.
    /// </summary>
    public class SpinnerViewModel : ViewModelBase
    {
        private bool _hasFinished;
        private bool _isCancelled;

        public SpinnerViewModel(string title, string message)
        {
            Title = title;
            Message = message;
            CancelCommand = new RelayCommand(() =>
            {
                IsCancelled = true;
                HasFinished = true;
            });
        }

        /// <summary>Resource key of the title.</summary>
        public string Title { get; }

        /// <summary>Resource key of the message.</summary>
        public string Message { get; }

        public bool IsCancelled
        {
            get => _isCancelled;
            private set => SetProperty(ref _isCancelled, value);
        }

        public bool HasFinished
        {
            get => _hasFinished;
            private set => SetProperty(ref _hasFinished, value);
        }

        public ICommand CancelCommand { get; }

        /// <summary>The work is done; the dialog closes.</summary>
        public void Finish() => HasFinished = true;
    }
}
