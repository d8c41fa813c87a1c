using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Dialogs.Overvoltage
{
    /// <summary>
    /// The overvoltage trip dialog: the channels whose 50 Ω input tripped. "Switch to 50 Ω"
    /// resets the trips (the <see cref="ResetRequested"/> handler re-arms the inputs); Cancel,
    /// shown as "Switch to DC", asks the <see cref="SwitchToDcRequested"/> handler to put the
    /// tripped channels on DC 1 MΩ. Either closes the dialog.
    /// </summary>
    public class OvervoltageResetConfirmationViewModel : ViewModelBase, ILightboxViewModel
    {
        private bool _isOpen = true;

        public OvervoltageResetConfirmationViewModel(IEnumerable<ChannelOvervoltageTripItemViewModel> statuses)
        {
            Statuses = statuses.ToList();
            SwitchTo50Ohm = new RelayCommand(() =>
            {
                foreach (var s in Statuses) s.IsTripped = false;
                ResetRequested?.Invoke(this, EventArgs.Empty);
                IsOpen = false;
            });
            Cancel = new RelayCommand(() =>
            {
                SwitchToDcRequested?.Invoke(this, EventArgs.Empty);
                IsOpen = false;
            });
        }

        /// <summary>Raised when the user asks to reset the tripped inputs.</summary>
        public event EventHandler ResetRequested;

        /// <summary>Raised when the user asks to switch the tripped channels to DC coupling.</summary>
        public event EventHandler SwitchToDcRequested;

        public IReadOnlyList<ChannelOvervoltageTripItemViewModel> Statuses { get; }

        public string TitleResourceString => "Overvoltage.TripTitle";

        public bool IsOpen
        {
            get => _isOpen;
            private set
            {
                if (SetProperty(ref _isOpen, value) && !value) Lightbox.Close();
            }
        }

        public ICommand SwitchTo50Ohm { get; }

        public ICommand Cancel { get; }
    }
}
