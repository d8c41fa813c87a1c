using System.Linq;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Controls;
using Velbebex.ViewModels.Dialogs.ChannelSetup;

namespace Velbebex.ViewModels.SetupByChannelLabel
{
    /// <summary>
    /// Setting up a channel by its label: picking a label preset proposes that label for the first
    /// channel that is off (else channel A), switched on with its current probe and range, and asks
    /// for confirmation in the channel-setup dialog.
    /// </summary>
    public class SetupByChannelLabelAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly ChannelSettingsModel _model;
        private bool _syncing;

        public SetupByChannelLabelAutoCompleteListBoxViewModel(ChannelSettingsModel model)
        {
            _model = model;
            _syncing = true;
            SetItems(model.LabelPresets.Select(p => new AutoCompleteListBoxListItem(p)));
            _syncing = false;
        }

        /// <summary>The confirmation opened last.</summary>
        public ChannelSetupViewModel Confirmation { get; private set; }

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            if (_syncing || item == null) return;
            var channel = _model.Channels.FirstOrDefault(c => c.IsAvailable && !c.IsEnabled) ?? _model.Channels[0];
            Confirmation = new ChannelSetupViewModel(new[] { new ChannelSetupProposal(channel, null, channel.RangeIndex, item.Name) });
            if (!ChannelDialogs.Show(Confirmation)) Confirmation.Yes.Execute(null);
        }

        protected override void AddItem(string name)
        {
            if (!CanAddItem(name)) return;
            _model.LabelPresets.Add(name.Trim());
            base.AddItem(name);
        }

        protected override void DeleteItem(AutoCompleteListBoxListItem item)
        {
            if (item != null) _model.LabelPresets.Remove(item.Name);
            base.DeleteItem(item);
        }
    }
}
