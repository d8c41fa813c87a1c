using System;
using System.Globalization;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The logo at the end of the toolbar tray, with a badge that counts the notifications (such
    /// as available updates) not yet seen. Clicking the badge marks them seen.
    /// </summary>
    public class NotificationLogoToolbarViewModel : ViewModelBase
    {
        private int _notificationCount;

        public NotificationLogoToolbarViewModel()
        {
            OnClick = new RelayCommand(Acknowledge);
        }

        /// <summary>Raised when the badge is clicked, before the count is cleared.</summary>
        public event EventHandler Clicked;

        public int NotificationCount
        {
            get => _notificationCount;
            set
            {
                if (SetProperty(ref _notificationCount, Math.Max(0, value)))
                {
                    RaisePropertyChanged(nameof(NumberOfUpdates));
                    RaisePropertyChanged(nameof(IsNotificationButtonVisible));
                }
            }
        }

        /// <summary>The badge text.</summary>
        public string NumberOfUpdates => _notificationCount.ToString(CultureInfo.CurrentCulture);

        public bool IsNotificationButtonVisible => _notificationCount > 0;

        public ICommand OnClick { get; }

        private void Acknowledge()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            NotificationCount = 0;
        }
    }
}
