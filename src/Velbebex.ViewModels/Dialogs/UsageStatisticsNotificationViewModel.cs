using System.Windows.Input;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The lightbox that tells the user once that usage statistics are collected; Continue closes
    /// it and keeps with the preferences that the notice was answered.
    /// </summary>
    public class UsageStatisticsNotificationViewModel : ViewModelBase, ILightboxViewModel
    {
        private bool _dialogOpen;
        private bool _isOpen = true;

        public UsageStatisticsNotificationViewModel()
        {
            CloseCommand = new RelayCommand(() =>
            {
                IsOpen = false;
                DialogOpen = false;
                PreferencesModel.Instance.UsageStatisticsNoticeShown = true;
                if (ReferenceEquals(LightboxModel.Instance.Current, this)) LightboxModel.Instance.Close();
            });
        }

        /// <summary>Set by the view once the dialog has been shown.</summary>
        public bool DialogOpen
        {
            get => _dialogOpen;
            set => SetProperty(ref _dialogOpen, value);
        }

        /// <summary>False once the dialog should close.</summary>
        public bool IsOpen
        {
            get => _isOpen;
            private set => SetProperty(ref _isOpen, value);
        }

        public ICommand CloseCommand { get; }
    }
}
