/*
 * Builds the options panel for one Mask from five child view models that share the mask and a
 * MasksModel. When no model is passed, the model falls back to
 * MasksModelViewModelBase.ResolveModel. Every mask property change refreshes the title, which
 * combines the mask's name and channel. The remove child's Removed event closes the options panel
 * only when this instance is the one shown. Dispose detaches both handlers and then disposes the
 * children.
 */
using System;
using System.ComponentModel;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.Masks.OptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options panel of one mask: on/off, delete, applied channel, name and the editor button.
    /// </summary>
    public class MaskOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MaskOptionsPanelViewModel(Mask mask, MasksModel model = null)
        {
            // A null mask throws before anything subscribes to it.
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            MasksModel masks = model ?? MasksModelViewModelBase.ResolveModel();
            Mask.PropertyChanged += OnMaskPropertyChanged;
            MaskEnabledViewModel = new MaskOptionsPanelEnabledViewModel(Mask, masks);
            MaskRemoveViewModel = new MaskOptionsPanelRemoveViewModel(Mask, masks);
            AppliedChannelViewModel = new MasksOptionsPanelAppliedChannelViewModel(Mask, masks);
            MaskNameViewModel = new MasksOptionsPanelMaskNameViewModel(Mask, masks);
            MaskEditorButtonViewModel = new MaskOptionsPanelEditorButtonViewModel(Mask, masks);
            MaskRemoveViewModel.Removed += OnRemoved;
        }

        public Mask Mask { get; }

        public MaskOptionsPanelEnabledViewModel MaskEnabledViewModel { get; }

        public MaskOptionsPanelRemoveViewModel MaskRemoveViewModel { get; }

        public MasksOptionsPanelAppliedChannelViewModel AppliedChannelViewModel { get; }

        public MasksOptionsPanelMaskNameViewModel MaskNameViewModel { get; }

        public MaskOptionsPanelEditorButtonViewModel MaskEditorButtonViewModel { get; }

        /// <summary>The panel title beside the label: the mask's name and channel.</summary>
        public string ChannelName => Mask.Name + " (" + Mask.ChannelName + ")";

        private void OnRemoved(object sender, EventArgs e)
        {
            // Compared by reference so that a removal never closes some other panel shown in its
            // place.
            if (ReferenceEquals(OptionsPanelService.Instance.CurrentViewModel, this))
            {
                OptionsPanelService.Instance.Close();
            }
        }

        private void OnMaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                // Every property change is forwarded because the title reads both Name and
                // ChannelName: a mask "M1" on channel "A" shows "M1 (A)".
                RaisePropertyChanged(nameof(ChannelName));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers go first so that no event reaches the panel while its children are
                // disposed.
                Mask.PropertyChanged -= OnMaskPropertyChanged;
                MaskRemoveViewModel.Removed -= OnRemoved;
                MaskEnabledViewModel.Dispose();
                MaskRemoveViewModel.Dispose();
                AppliedChannelViewModel.Dispose();
                MaskNameViewModel.Dispose();
                MaskEditorButtonViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
