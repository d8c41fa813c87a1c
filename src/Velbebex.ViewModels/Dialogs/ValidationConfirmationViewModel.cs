using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The "continue anyway?" prompt of a save whose fields failed their checks: the message, the
    /// errors, and Yes, No and Cancel. <see cref="Confirmed"/> is true only after Yes.
    /// </summary>
    public class ValidationConfirmationViewModel : ViewModelBase
    {
        private string _message;
        private bool? _answer;

        public ValidationConfirmationViewModel(string message, IEnumerable<string> errors = null)
        {
            _message = message;
            if (errors != null)
            {
                foreach (var error in errors) InnerErrors.Add(new ValidationConfirmationSubErrorViewModel(error));
            }

            Yes = new RelayCommand(() => Answer = true);
            No = new RelayCommand(() => Answer = false);
            Cancel = new RelayCommand(() => Answer = false);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public ObservableCollection<ValidationConfirmationSubErrorViewModel> InnerErrors { get; } =
            new ObservableCollection<ValidationConfirmationSubErrorViewModel>();

        /// <summary>True after Yes, false after No or Cancel, null before an answer.</summary>
        public bool? Answer
        {
            get => _answer;
            private set => SetProperty(ref _answer, value);
        }

        public bool Confirmed => Answer == true;

        public ICommand Yes { get; }

        public ICommand No { get; }

        public ICommand Cancel { get; }
    }
}
