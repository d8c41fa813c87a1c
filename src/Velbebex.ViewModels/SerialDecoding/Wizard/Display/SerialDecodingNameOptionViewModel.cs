/*
 * Edits the name of the decoder being edited and reports it as valid when it is not blank.
 */
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>The decoder's name; valid when not empty.</summary>
    public class SerialDecodingNameOptionViewModel : ViewModelBase
    {
        private readonly SerialDecodingModel _model;

        public SerialDecodingNameOptionViewModel(SerialDecodingModel model)
        {
            _model = model;
        }

        public string Name
        {
            get => _model.Editing?.Name ?? string.Empty;
            set
            {
                // Without a current edit, the value is dropped.
                if (_model.Editing == null) return;
                _model.Editing.Name = value;
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        /// <summary>
        /// Names made only of whitespace are invalid, and so is the empty string read when nothing
        /// is being edited.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(Name);
    }
}
