/*
 * Backs the button that opens the mask editor on one mask. Its command calls the model's
 * OpenEditor with that mask. Any property change on the mask invalidates the button, until
 * disposal removes the handler.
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
    /// Opens the mask editor on a mask.
    /// </summary>
    public class MaskOptionsPanelEditorButtonViewModel : MasksModelViewModelBase
    {
        public MaskOptionsPanelEditorButtonViewModel(Mask mask, MasksModel model = null) : base(model)
        {
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            Mask.PropertyChanged += OnMaskPropertyChanged;
            // The mask captured at construction is always the one opened.
            MaskEditor = new RelayCommand(() => Model.OpenEditor(Mask));
        }

        public Mask Mask { get; }

        public ICommand MaskEditor { get; }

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
