using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.SetupWizard.Warnings
{
    /// <summary>
    /// A warning a guided test shows (e.g. about high voltages), which the user confirms by ticking
    /// it. As a guided tests' tab it is valid when there is no warning or it is confirmed.
    /// </summary>
    public class SetupWizardWarningsViewModel : ValidatingTabViewModelBase
    {
        private string _warning;
        private bool _isChecked;

        public SetupWizardWarningsViewModel(string warning = null)
            : base("SetupWizard.Confirmation")
        {
            _warning = warning ?? string.Empty;
            UpdateValid();
        }

        public string Warning
        {
            get => _warning;
            set
            {
                if (!SetProperty(ref _warning, value ?? string.Empty)) return;
                RaisePropertyChanged(nameof(IsShowingWarning));
                UpdateValid();
            }
        }

        public bool IsShowingWarning => Warning.Length > 0;

        /// <summary>Whether the user has confirmed the warning.</summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (SetProperty(ref _isChecked, value)) UpdateValid();
            }
        }

        private void UpdateValid() => IsValid = !IsShowingWarning || IsChecked;
    }
}
