/*
 * Keeps the group name as typed, separate from the group's Name. It copies the text to the group
 * only when ChannelSettings.IsValidName accepts it. A rename made elsewhere is copied back only
 * when the current text is valid, so invalid text being edited is not overwritten.
 */
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// The group's name as typed; an invalid name (red border) is not applied.
    /// </summary>
    public class DigitalGroupNameViewModel : DigitalViewModelBase
    {
        private readonly DigitalGroup _group;
        private string _groupName;

        public DigitalGroupNameViewModel(DigitalGroup group)
            : base(group)
        {
            _group = group;
            _groupName = group.Name;
        }

        public string GroupName
        {
            get => _groupName;
            set
            {
                // Null becomes empty, and an unchanged value stops here without raising anything.
                if (!SetProperty(ref _groupName, value ?? string.Empty)) return;
                RaisePropertyChanged(nameof(IsValid));
                // Invalid text stays only in this view model, and the group keeps its last valid
                // name.
                if (IsValid) _group.Name = _groupName;
            }
        }

        public bool IsValid => ChannelSettings.IsValidName(_groupName);

        protected override void OnSourceChanged(string propertyName)
        {
            // Copies an outside rename into the text box, unless the typed text is currently
            // invalid.
            if (propertyName == nameof(DigitalGroup.Name) && _group.Name != _groupName && IsValid) GroupName = _group.Name;
        }
    }
}
