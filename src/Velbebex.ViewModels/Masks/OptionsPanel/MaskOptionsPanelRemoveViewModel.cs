/*
 * Backs the delete button of one mask. Its command removes the mask from the model and then raises
 * Removed, so a listener can react once the mask is gone. Until disposal, any property change on
 * the mask invalidates it.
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
    /// Deletes a mask.
    /// </summary>
    public class MaskOptionsPanelRemoveViewModel : MasksModelViewModelBase
    {
        public MaskOptionsPanelRemoveViewModel(Mask mask, MasksModel model = null) : base(model)
        {
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            Mask.PropertyChanged += OnMaskPropertyChanged;
            Remove = new RelayCommand(() =>
            {
                Model.Remove(Mask);
                // Raised only after Model.Remove returns, so handlers see the model without the
                // mask; if Remove throws, Removed is not raised.
                Removed?.Invoke(this, EventArgs.Empty);
            });
        }

        public Mask Mask { get; }

        /// <summary>Raised after the mask is deleted (the options panel closes).</summary>
        public event EventHandler Removed;

        public ICommand Remove { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooked so the deleted mask no longer references or calls this view model.
                Mask.PropertyChanged -= OnMaskPropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void OnMaskPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A notification that arrives after disposal is dropped.
            if (!IsDisposed)
            {
                Invalidate();
            }
        }
    }
}
