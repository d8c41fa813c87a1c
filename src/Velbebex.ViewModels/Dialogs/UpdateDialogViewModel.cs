using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Services.WebServices;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The software update notice: the installed version and the one the update service offers.
    /// </summary>
    public class UpdateDialogViewModel : ViewModelBase
    {
        private bool _dontShowAgain;
        private bool? _accepted;

        public UpdateDialogViewModel()
        {
            InstalledSoftwareVersion = UpdateService.InstalledVersion;
            AvailableSoftwareVersion = UpdateService.LatestVersion();
            OkCommand = new RelayCommand(() => Accepted = true);
            CancelCommand = new RelayCommand(() => Accepted = false);
            DontShowCommand = new RelayCommand(o => DontShowAgain = o is bool b && b);
        }

        public string InstalledSoftwareVersion { get; }

        public string AvailableSoftwareVersion { get; }

        public bool IsUpdateAvailable => AvailableSoftwareVersion != InstalledSoftwareVersion;

        public string ReleaseNotesMessage => "";

        /// <summary>True after OK, false after Cancel, null before either.</summary>
        public bool? Accepted
        {
            get => _accepted;
            private set => SetProperty(ref _accepted, value);
        }

        public bool DontShowAgain
        {
            get => _dontShowAgain;
            private set => SetProperty(ref _dontShowAgain, value);
        }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>Takes the tick box state (bool).</summary>
        public ICommand DontShowCommand { get; }
    }
}
