/*
 * Drives a mask's on/off switch as two commands and two mirrored flags. Enable and Disable write
 * IsEnabled on the mask directly. The mask's PropertyChanged then invalidates this view model, so
 * IsEnabled and IsDisabled are re-read and always stay opposite.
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
    /// Off/On switch of a mask: an off mask is not tested.
    /// </summary>
    public class MaskOptionsPanelEnabledViewModel : MasksModelViewModelBase
    {
        public MaskOptionsPanelEnabledViewModel(Mask mask, MasksModel model = null) : base(model)
        {
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            Mask.PropertyChanged += OnMaskPropertyChanged;
            // Both commands are always executable, even when the mask is already in that state.
            Enable = new RelayCommand(() => Mask.IsEnabled = true);
            Disable = new RelayCommand(() => Mask.IsEnabled = false);
        }

        public Mask Mask { get; }

        public ICommand Enable { get; }

        public ICommand Disable { get; }

        public bool IsEnabled => Mask.IsEnabled;

        /// <summary>
        /// Derived from the same mask flag, so it can never agree with IsEnabled.
        /// </summary>
        public bool IsDisabled => !Mask.IsEnabled;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the handler stops the mask from referencing and calling this view
                // model.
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
