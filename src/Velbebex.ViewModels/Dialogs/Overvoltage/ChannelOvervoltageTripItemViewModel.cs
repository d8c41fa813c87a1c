/*
 * Holds one channel's row in the overvoltage dialog: a fixed name and colour, and a tripped flag
 * that can change and notifies the view.
 */
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.Overvoltage
{
    /// <summary>One channel in the overvoltage dialog: its name, colour and whether it tripped.</summary>
    public class ChannelOvervoltageTripItemViewModel : ViewModelBase
    {
        private bool _isTripped;

        public ChannelOvervoltageTripItemViewModel(string name, Color colour, bool isTripped)
        {
            Name = name;
            Colour = colour;
            // The field is set directly, so construction raises no change notification.
            _isTripped = isTripped;
        }

        public string Name { get; }

        public Color Colour { get; }

        public bool IsTripped
        {
            get => _isTripped;
            // SetProperty raises PropertyChanged only when the flag actually changes.
            set => SetProperty(ref _isTripped, value);
        }
    }
}
