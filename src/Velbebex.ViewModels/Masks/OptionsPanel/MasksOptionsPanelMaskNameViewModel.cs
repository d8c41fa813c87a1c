/*
 * Edits a mask's name through a text field that keeps what the user typed even when the name
 * cannot be used. The typed text is held locally and copied to the mask only when the model
 * accepts it as a name for that mask. IsValid reports the same check, so the view can flag
 * rejected input.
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
    /// The name of a mask. A blank, too long or duplicate name is shown as invalid and not applied.
    /// </summary>
    public class MasksOptionsPanelMaskNameViewModel : MasksModelViewModelBase
    {
        public MasksOptionsPanelMaskNameViewModel(Mask mask, MasksModel model = null) : base(model)
        {
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            Mask.PropertyChanged += OnMaskPropertyChanged;
            // The field starts from the mask's current name. Later changes of the mask's name
            // invalidate this view model but never overwrite the typed text.
            _text = Mask.Name;
        }

        public Mask Mask { get; }

        private string _text;

        /// <summary>The typed name; it becomes the mask's name when valid.</summary>
        public string MaskName
        {
            get => _text;
            set
            {
                // The rest runs only when SetProperty reports a change, so retyping the same text
                // neither validates nor writes.
                if (SetProperty(ref _text, value))
                {
                    // Validation is done for this mask, so the mask's own current name can pass
                    // the duplicate check.
                    if (Model.IsValidName(value, Mask))
                    {
                        // The name is stored trimmed while the field keeps the untrimmed text,
                        // e.g. typing " Mask 2 " names the mask "Mask 2" if the model accepts it.
                        Mask.Name = value.Trim();
                    }
                    // Raised after every change, valid or not, so the invalid marker clears as
                    // soon as the text becomes acceptable.
                    RaisePropertyChanged(nameof(IsValid));
                }
            }
        }

        /// <summary>
        /// The same check as the setter, applied to the typed text rather than the mask's stored
        /// name.
        /// </summary>
        public bool IsValid => Model.IsValidName(_text, Mask);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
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
