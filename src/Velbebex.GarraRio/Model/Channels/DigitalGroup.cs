/*
 * Bindable model of a named group of digital pins whose bits combine into one number. ReadValue
 * builds that number from a digital sample in pin order and applies two's complement when the
 * format is Signed. Format then renders the number in the chosen base. DrawStyle and NumericFormat
 * accept only the entries of their static lists, and NumericFormat steers both ReadValue and
 * Format.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// A named group of digital pins read as one number, most significant pin first.
    /// </summary>
    public class DigitalGroup : ViewModelBase
    {
        public static readonly string[] DrawStyles = { "Bus", "Analog" };
        public static readonly string[] NumericFormats = { "Hex", "Binary", "Decimal", "Signed" };

        private string _name;
        private string _drawStyle = "Bus";
        private string _numericFormat = "Hex";
        private bool _enabled = true;
        private bool _channelsExpanded;

        public DigitalGroup(int index, string name)
        {
            Index = index;
            _name = name;
        }

        public int Index { get; }

        public string Name
        {
            get => _name;
            set
            {
                // Null is stored as an empty string. IsNameValid is re-raised only when
                // SetProperty returns true, since it depends on the name.
                if (SetProperty(ref _name, value ?? string.Empty)) RaisePropertyChanged(nameof(IsNameValid));
            }
        }

        public bool IsNameValid => ChannelSettings.IsValidName(_name);

        /// <summary>The group's pins, most significant first.</summary>
        public ObservableCollection<DigitalPin> Pins { get; } = new ObservableCollection<DigitalPin>();

        public string DrawStyle
        {
            get => _drawStyle;
            set
            {
                // Values outside DrawStyles are ignored and the old style is kept.
                if (DrawStyles.Contains(value)) SetProperty(ref _drawStyle, value);
            }
        }

        public string NumericFormat
        {
            get => _numericFormat;
            set
            {
                if (NumericFormats.Contains(value)) SetProperty(ref _numericFormat, value);
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public bool ChannelsExpanded
        {
            get => _channelsExpanded;
            set => SetProperty(ref _channelsExpanded, value);
        }

        /// <summary>The group's value in a 16-bit digital sample: the first pin is the most significant bit.</summary>
        public long ReadValue(ushort digitalWord)
        {
            long value = 0;
            foreach (var pin in Pins)
            {
                // Each pin shifts the value left and adds its bit, so the first pin ends up
                // highest: pins reading 1, 0, 1 give 5.
                value = (value << 1) | (pin.Read(digitalWord) ? 1L : 0L);
            }

            // Signed: if the top bit of the Pins.Count-bit value is set, 2^Count is subtracted, so
            // with three pins 5 becomes 5 - 8 = -3.
            if (_numericFormat == "Signed" && Pins.Count > 0 && (value & (1L << (Pins.Count - 1))) != 0)
                value -= 1L << Pins.Count;
            return value;
        }

        /// <summary>The value as the numeric format shows it.</summary>
        public string Format(long value)
        {
            switch (_numericFormat)
            {
                case "Binary":
                    // Masks to the group's width (at least one bit) and pads with zeros, so -3
                    // over three pins prints 101 and 1 over four pins prints 0001.
                    return System.Convert.ToString(value & ((1L << System.Math.Max(1, Pins.Count)) - 1), 2).PadLeft(System.Math.Max(1, Pins.Count), '0');
                case "Decimal":
                case "Signed":
                    return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return value.ToString("X");
            }
        }
    }
}
