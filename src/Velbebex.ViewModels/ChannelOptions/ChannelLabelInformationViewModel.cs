using System.Collections.ObjectModel;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// One row of the channel-labels viewport: the channel's name in its colour, its label (picked
    /// from the presets), notes and status.
    /// </summary>
    public class ChannelLabelInformationViewModel : ChannelViewModelBase
    {
        public ChannelLabelInformationViewModel(ChannelSettingsModel model, ChannelSettings channel)
            : base(channel)
        {
            ChannelLabelAutoCompleteListBoxVm = new ChannelLabelsAutoCompleteListBoxViewModel(model, channel);
        }

        /// <summary>Rows are shown in this order.</summary>
        public int Index => Channel.Index;

        public string Name => Channel.Name;

        public Color ChannelColor => ChannelValues.ToColor(Channel.Colour);

        public string Notes
        {
            get => Channel.LabelNotes;
            set => Channel.LabelNotes = value;
        }

        /// <summary>Status choices (resource "ChannelLabels.ChannelStatus.{choice}").</summary>
        public ObservableCollection<string> StatusChoices { get; } = new ObservableCollection<string> { "None", "Pass", "Fail" };

        public string CurrentStatus
        {
            get => Channel.LabelStatus;
            set
            {
                if (StatusChoices.Contains(value)) Channel.LabelStatus = value;
            }
        }

        /// <summary>
        /// Whether the row carries the validation marker: null for none, else the current pass state
        /// (a status other than None asks for validation).
        /// </summary>
        public bool? RequireValidation => Channel.LabelStatus == "None" ? (bool?)null : Channel.LabelStatus == "Pass";

        public ChannelLabelsAutoCompleteListBoxViewModel ChannelLabelAutoCompleteListBoxVm { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ChannelLabelAutoCompleteListBoxVm.Dispose();
            base.Dispose(disposing);
        }
    }
}
