using System.Reflection;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The software update notice. The update service here is a stand-in that never finds an
    /// update, so the available version is the installed one.
    /// </summary>
    public class UpdateDialogViewModel : ViewModelBase
    {
        private bool _dontShowAgain;
        private bool? _accepted;

        public UpdateDialogViewModel()
        {
            InstalledSoftwareVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0.0";
            AvailableSoftwareVersion = InstalledSoftwareVersion;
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
