/*
 * Keeps one source button per name in the model's AvailableChannels. The button list is rebuilt
 * only when the names or their order differ. After any model change every button is invalidated so
 * its state is read again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Masks.OptionsPanel.Channel
{
    /// <summary>
    /// The editor's source choice: one button per channel.
    /// </summary>
    public class MaskCreatorSourceViewModel : MasksModelViewModelBase
    {
        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _channels = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();

        public MaskCreatorSourceViewModel(MasksModel model = null) : base(model)
        {
            SyncChannels();
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> AvailableChannels => _channels;

        protected override void OnModelChanged(string propertyName)
        {
            if (propertyName == nameof(MasksModel.AvailableChannels))
            {
                // Only a change of the channel list can alter which buttons exist.
                SyncChannels();
            }
            // Buttons read their state from the model, so every change invalidates them, not only
            // channel-list changes; ToList snapshots the items.
            foreach (SynchronizedChoiceItemViewModelBase item in _channels.ToList())
            {
                item.Invalidate();
            }
        }

        private void SyncChannels()
        {
            // Comparing names in order avoids replacing buttons when nothing changed. E.g. buttons
            // A, B against channels A, B, C fail the check, and all three buttons are rebuilt.
            if (_channels.Select(c => c.Name).SequenceEqual(Model.AvailableChannels))
            {
                return;
            }
            // Reset swaps in a whole new set, each item bound to the model and one channel name.
            _channels.Reset(Model.AvailableChannels.Select(name => (SynchronizedChoiceItemViewModelBase)new MaskCreatorSourceItemViewModel(Model, name)));
        }
    }
}
