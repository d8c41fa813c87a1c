/*
 * Shows which channel a mask is applied to as a row of choice buttons and lets the user move the
 * mask to another channel. The buttons are built once from the model's AvailableChannels. Each
 * reads its selection from the mask's ChannelName and selects through ApplyTo. Any mask property
 * change invalidates this view model and, through the Invalidate override, every button. The row
 * is available only while the editor is closed.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Masks.OptionsPanel.Channel;

namespace Velbebex.ViewModels.Masks.OptionsPanel
{
    /// <summary>
    /// The channel a mask is applied to.
    /// </summary>
    public class MasksOptionsPanelAppliedChannelViewModel : MasksModelViewModelBase
    {
        public MasksOptionsPanelAppliedChannelViewModel(Mask mask, MasksModel model = null) : base(model)
        {
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            Mask.PropertyChanged += OnMaskPropertyChanged;
            // Field initialisers run before the constructor body, so _sources already exists here
            // although it is declared below. Each button captures its own channel name, so only
            // the one equal to the mask's ChannelName shows as selected.
            _sources.Reset(Model.AvailableChannels.Select(name =>
                (SynchronizedChoiceItemViewModelBase)new MaskChannelItemViewModel(name, () => Mask.ChannelName == name, () => ApplyTo(name))));
        }

        public Mask Mask { get; }

        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _sources = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> MasksSources => _sources;

        /// <summary>
        /// Changing the applied channel is only offered while the editor is closed.
        /// </summary>
        public bool IsAvailable => !Model.IsEditorOpen;

        public override void Invalidate()
        {
            base.Invalidate();
            // Buttons compute IsSelected through delegates, so they must be invalidated explicitly
            // to show a new channel; ToList snapshots the items.
            foreach (SynchronizedChoiceItemViewModelBase item in _sources.ToList())
            {
                item.Invalidate();
            }
        }

        private void ApplyTo(string channel)
        {
            // Choosing the channel already applied does nothing, so the counts are kept. A real
            // change resets the mask's counts, since they came from the previous channel.
            if (Mask.ChannelName != channel)
            {
                Mask.ChannelName = channel;
                Mask.ResetCounts();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Mask.PropertyChanged -= OnMaskPropertyChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A notification that arrives after disposal is dropped.
        /// </summary>
        private void OnMaskPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                Invalidate();
            }
        }
    }
}
