using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// One digital input pin (D0..D15): shown or not, its name, inversion and colour.
    /// </summary>
    public class DigitalPin : ViewModelBase
    {
        private bool _enabled = true;
        private string _name;
        private bool _isInverted;
        private uint _colour;

        public DigitalPin(int index, uint colour)
        {
            Index = index;
            _name = "D" + index;
            _colour = colour;
        }

        public int Index { get; }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, string.IsNullOrWhiteSpace(value) ? "D" + Index : value);
        }

        public bool IsInverted
        {
            get => _isInverted;
            set => SetProperty(ref _isInverted, value);
        }

        /// <summary>0xRRGGBB</summary>
        public uint Colour
        {
            get => _colour;
            set => SetProperty(ref _colour, value & 0xFFFFFF);
        }

        /// <summary>The pin's logic level in a port sample (bit Index of the 16-bit digital word), inversion applied.</summary>
        public bool Read(ushort digitalWord) => (((digitalWord >> Index) & 1) != 0) ^ _isInverted;
    }
}
