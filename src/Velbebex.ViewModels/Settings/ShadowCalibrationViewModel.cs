using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The user calibration of the device: Zero measures each enabled channel's zero offset and
    /// keeps it as its correction; Reset clears every channel's correction.
    /// </summary>
    public class ShadowCalibrationViewModel : ViewModelBase
    {
        private readonly ChannelSettingsModel _channels;

        public ShadowCalibrationViewModel(ChannelSettingsModel channels)
        {
            _channels = channels;
            Zero = new RelayCommand(ZeroChannels, () => _channels != null);
            Reset = new RelayCommand(ResetChannels, () => _channels != null);
        }

        public ICommand Zero { get; }

        public ICommand Reset { get; }

        private void ZeroChannels()
        {
            for (int i = 0; i < _channels.Channels.Count; i++)
            {
                if (_channels.Channels[i].IsEnabled) _channels.MeasureZeroOffset(i);
            }
        }

        private void ResetChannels()
        {
            foreach (var channel in _channels.Channels) channel.ClearZeroOffset();
        }
    }
}
