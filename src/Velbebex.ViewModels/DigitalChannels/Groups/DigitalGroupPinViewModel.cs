/*
 * Represents one pin in a group's pin editor. Membership, moving and toggling are all delegated to
 * the owning DigitalGroupPinsViewModel, which keeps the included and excluded lists. After each
 * change the owner calls Refresh, so the pin raises its state and command availability again.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Pin = Velbebex.GarraRio.Model.Channels.DigitalPin;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// One pin in the group's pin list: included (and moved up or down, MSB first) or excluded.
    /// </summary>
    public class DigitalGroupPinViewModel : ViewModelBase
    {
        private readonly DigitalGroupPinsViewModel _owner;

        public DigitalGroupPinViewModel(DigitalGroupPinsViewModel owner, Pin pin)
        {
            _owner = owner;
            Pin = pin;
            TogglePinViewModel = new DigitalGroupTogglePinViewModel(this);
            // Moving up is -1 in the included list, towards its front, the most significant end.
            // CanMove uses the same direction, so the button is disabled at either end.
            MoveUpCommand = new RelayCommand(() => _owner.Move(this, -1), () => _owner.CanMove(this, -1));
            MoveDownCommand = new RelayCommand(() => _owner.Move(this, +1), () => _owner.CanMove(this, +1));
        }

        public Pin Pin { get; }

        /// <summary>
        /// Computed from the owner's included list each time, not stored here.
        /// </summary>
        public bool IncludedInGroup => _owner.IsIncluded(this);

        public DigitalGroupTogglePinViewModel TogglePinViewModel { get; }

        /// <summary>Moves the pin towards the MSB.</summary>
        public ICommand MoveUpCommand { get; }

        /// <summary>Moves the pin towards the LSB.</summary>
        public ICommand MoveDownCommand { get; }

        /// <summary>
        /// Toggling goes through the owner, so both lists and the group stay consistent.
        /// </summary>
        internal void Toggle() => _owner.Toggle(this);

        /// <summary>
        /// Called by the owner after every change, because moving one pin can change whether its
        /// neighbours can move.
        /// </summary>
        internal void Refresh()
        {
            RaisePropertyChanged(nameof(IncludedInGroup));
            TogglePinViewModel.Refresh();
            ((RelayCommand)MoveUpCommand).RaiseCanExecuteChanged();
            ((RelayCommand)MoveDownCommand).RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) TogglePinViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
