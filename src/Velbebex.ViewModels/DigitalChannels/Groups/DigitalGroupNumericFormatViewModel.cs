/*
 * Offers the group's numeric formats, copied once from DigitalGroup.NumericFormats, and reads and
 * writes the selected format directly on the group.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// The numeric format of the group's values (hex, binary, decimal, signed).
    /// </summary>
    public class DigitalGroupNumericFormatViewModel : DigitalViewModelBase
    {
        private readonly DigitalGroup _group;

        public DigitalGroupNumericFormatViewModel(DigitalGroup group)
            : base(group)
        {
            _group = group;
        }

        /// <summary>
        /// A copy made at construction, so later changes to DigitalGroup.NumericFormats do not
        /// appear here.
        /// </summary>
        public ObservableCollection<string> AvailableNumericFormats { get; } = new ObservableCollection<string>(DigitalGroup.NumericFormats);

        public string SelectedNumericFormat
        {
            get => _group.NumericFormat;
            // The value goes straight to the group, with no check here.
            set => _group.NumericFormat = value;
        }
    }
}
