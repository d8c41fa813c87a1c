/*
 * Binds a digital port's display size to a choice list: the list is filled from
 * DigitalPort.DisplaySizes, and the selected value reads and writes the port's DisplaySize
 * directly.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.DigitalChannels.Port
{
    /// <summary>
    /// The height the port's pins are drawn with (Small, Medium, Large).
    /// </summary>
    public class DigitalPortDisplaySizeViewModel : DigitalViewModelBase
    {
        private readonly DigitalPort _port;

        public DigitalPortDisplaySizeViewModel(DigitalPort port)
            : base(port)
        {
            _port = port;
        }

        /// <summary>
        /// The choices are copied once, when the view model is built.
        /// </summary>
        public ObservableCollection<string> DisplaySizeChoices { get; } = new ObservableCollection<string>(DigitalPort.DisplaySizes);

        public string DisplaySize
        {
            get => _port.DisplaySize;
            set => _port.DisplaySize = value;
        }

        public bool IsEnabled => _port.Enabled;
    }
}
