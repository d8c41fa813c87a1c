/*
 * Binds a channel's label to an autocomplete list built from the model's shared label presets.
 * Changes flow both ways: preset or label changes rebuild the list and reselect the channel's
 * label, while a user selection writes back to the channel. The _syncing flag keeps these two
 * directions apart. The handlers hooked in the constructor are removed only through Dispose.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The label picker of one channel: the label presets, the channel's label as the choice; typed
    /// labels can be added as presets and presets deleted.
    /// </summary>
    public class ChannelLabelsAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly ChannelSettingsModel _model;
        private readonly ChannelSettings _channel;
        /// <summary>
        /// True only while Refresh rebuilds and reselects, so the selection it makes is not written
        /// back to the channel.
        /// </summary>
        private bool _syncing;

        public ChannelLabelsAutoCompleteListBoxViewModel(ChannelSettingsModel model, ChannelSettings channel)
        {
            _model = model;
            _channel = channel;
            Refresh();
            _model.LabelPresets.CollectionChanged += OnPresetsChanged;
            _channel.PropertyChanged += OnChannelChanged;
        }

        private void OnPresetsChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        private void OnChannelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skips the rebuild when the list already shows the new label, as when the label was
            // just set from this list's own selection.
            if (e.PropertyName == nameof(ChannelSettings.Label) && SelectedItem?.Name != _channel.Label) Refresh();
        }

        private void Refresh()
        {
            _syncing = true;
            try
            {
                SetItems(_model.LabelPresets.Select(p => new AutoCompleteListBoxListItem(p)));
                SelectByName(_channel.Label);
            }
            finally
            {
                _syncing = false;
            }
        }

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            if (!_syncing && item != null) _channel.Label = item.Name;
        }

        protected override void AddItem(string name)
        {
            if (!CanAddItem(name)) return;
            // Adding the preset fires the collection event and so a Refresh before the label below
            // is set; the final SelectByName then selects the trimmed name.
            _model.LabelPresets.Add(name.Trim());
            _channel.Label = name.Trim();
            SelectByName(_channel.Label);
        }

        protected override void DeleteItem(AutoCompleteListBoxListItem item)
        {
            if (item == null) return;
            // The label is cleared before the preset is removed, so the channel does not keep the
            // deleted name as its label.
            if (_channel.Label == item.Name) _channel.Label = string.Empty;
            _model.LabelPresets.Remove(item.Name);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _model.LabelPresets.CollectionChanged -= OnPresetsChanged;
                _channel.PropertyChanged -= OnChannelChanged;
            }

            base.Dispose(disposing);
        }
    }
}
