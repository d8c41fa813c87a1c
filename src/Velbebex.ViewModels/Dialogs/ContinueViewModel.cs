using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Asks whether to go on with an action: Continue answers yes, Close (or closing the window)
    /// answers no unless Continue came first. The optional tick box ("do not show again") keeps its
    /// answer in DisplayTickboxAnswer.
    /// </summary>
    public class ContinueViewModel : ViewModelBase
    {
        private bool _hasFinished;
        private bool _continued;
        private bool _displayTickboxAnswer;

        public ContinueViewModel(string title, string body, bool displayTickbox = false)
        {
            Title = title;
            Body = body;
            DisplayTickbox = displayTickbox;
            Continue = new RelayCommand(() =>
            {
                Continued = true;
                HasFinished = true;
            });
            Close = new RelayCommand(() => HasFinished = true);
        }

        /// <summary>Resource key of the title.</summary>
        public string Title { get; }

        /// <summary>Resource key of the question.</summary>
        public string Body { get; }

        public bool DisplayTickbox { get; }

        public bool DisplayTickboxAnswer
        {
            get => _displayTickboxAnswer;
            set => SetProperty(ref _displayTickboxAnswer, value);
        }

        /// <summary>True once the user chose to continue.</summary>
        public bool Continued
        {
            get => _continued;
            private set => SetProperty(ref _continued, value);
        }

        /// <summary>True once the user answered; the dialog hides then.</summary>
        public bool HasFinished
        {
            get => _hasFinished;
            private set => SetProperty(ref _hasFinished, value);
        }

        public ICommand Continue { get; }

        public ICommand Close { get; }
    }
}
