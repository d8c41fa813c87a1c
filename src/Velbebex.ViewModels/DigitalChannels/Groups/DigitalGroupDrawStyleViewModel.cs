using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// How the group is drawn: as a bus of values or as an analog-like trace.
    /// </summary>
    public class DigitalGroupDrawStyleViewModel : DigitalViewModelBase
    {
        private readonly DigitalGroup _group;

        public DigitalGroupDrawStyleViewModel(DigitalGroup group)
            : base(group)
        {
            _group = group;
        }

        public ObservableCollection<string> AvailableDrawStyles { get; } = new ObservableCollection<string>(DigitalGroup.DrawStyles);

        public string SelectedDrawStyle
        {
            get => _group.DrawStyle;
            set => _group.DrawStyle = value;
        }
    }
}
