using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SetupWizard.Warnings
{
    /// <summary>A warning a guided test shows (e.g. about high voltages), which the user confirms by ticking it.</summary>
    public class SetupWizardWarningsViewModel : ViewModelBase
    {
        private string _warning;
        private bool _isChecked;

        public SetupWizardWarningsViewModel(string warning = null)
        {
            _warning = warning ?? string.Empty;
        }

        public string Warning
        {
            get => _warning;
            set
            {
                if (SetProperty(ref _warning, value ?? string.Empty)) RaisePropertyChanged(nameof(IsShowingWarning));
            }
        }

        public bool IsShowingWarning => Warning.Length > 0;

        /// <summary>Whether the user has confirmed the warning.</summary>
        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
