using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// The button that puts a pin into the group or takes it out.
    /// </summary>
    public class DigitalGroupTogglePinViewModel : ViewModelBase
    {
        private readonly DigitalGroupPinViewModel _pin;

        public DigitalGroupTogglePinViewModel(DigitalGroupPinViewModel pin)
        {
            _pin = pin;
            ToggleIncluded = new RelayCommand(() => _pin.Toggle());
        }

        public bool Included => _pin.IncludedInGroup;

        public string Name => _pin.Pin.Name;

        public ICommand ToggleIncluded { get; }

        internal void Refresh() => RaisePropertiesChanged(nameof(Included), nameof(Name));
    }
}
