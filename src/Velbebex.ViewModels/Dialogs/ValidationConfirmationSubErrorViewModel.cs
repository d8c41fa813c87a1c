using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>One error of a validation confirmation (a string key or text), with the errors under it.</summary>
    public class ValidationConfirmationSubErrorViewModel : ViewModelBase
    {
        private string _message;

        public ValidationConfirmationSubErrorViewModel(string message)
        {
            _message = message;
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public ObservableCollection<ValidationConfirmationSubErrorViewModel> InnerErrors { get; } =
            new ObservableCollection<ValidationConfirmationSubErrorViewModel>();
    }
}
