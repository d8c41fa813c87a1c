/*
 * Edits the arbitrary waveform generator's bit stream as binary or hex text and reports invalid
 * text as a data error. Text typed here is handed to the editor model, and a false result sets an
 * error key chosen by the notation. When the model changes from a stream in the other notation,
 * its bits are turned into this notation and shown without being written back. ErrorsChanged fires
 * only when the error actually changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>
    /// A bit stream typed as binary or hex text; a valid stream fills the buffer at the logic
    /// levels, an invalid one is reported through <see cref="INotifyDataErrorInfo"/>. A stream
    /// typed in the other notation is shown in this one (hex only for whole digits).
    /// </summary>
    public abstract class AwgBitStreamViewModelBase : ViewModelBase, INotifyDataErrorInfo
    {
        private readonly bool _hex;
        private string _value = string.Empty;
        private string _error;

        protected AwgBitStreamViewModelBase(AwgEditorModel model, bool hex)
        {
            // The model is required: it is dereferenced at once to subscribe.
            Model = model;
            _hex = hex;
            Model.Changed += OnModelChanged;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected AwgEditorModel Model { get; }

        public string AwgBitStreamValue
        {
            get => _value;
            set
            {
                // Null becomes empty text, and setting the text it already has does nothing
                // further.
                if (!SetProperty(ref _value, value ?? string.Empty)) return;
                // The model's answer decides the error: null when the text is accepted, otherwise
                // a resource key for the notation in use.
                string error = Model.SetBitStream(_value, _hex) ? null : (_hex ? "SigGen.HexLabel" : "SigGen.BinaryLabel");
                if (error != _error)
                {
                    _error = error;
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(AwgBitStreamValue)));
                }
            }
        }

        public bool HasErrors => _error != null;

        private void OnModelChanged(object sender, EventArgs e)
        {
            // Skips changes made in this box's own notation, so the text being typed isn't
            // reformatted under the cursor.
            if (Model.BitStreamIsHex == _hex) return;
            // An unparsable stream is treated as zero bits, so the box shows empty text.
            var bits = AwgEditorModel.ParseBits(Model.BitStream, Model.BitStreamIsHex) ?? new bool[0];
            string text = string.Concat(bits.Select(b => b ? '1' : '0'));
            if (_hex)
            {
                // Hex is shown only for whole nibbles: "10100011" becomes "A3", while six bits
                // such as "101101" show as empty.
                text = text.Length % 4 != 0 ? string.Empty
                    : string.Concat(Enumerable.Range(0, text.Length / 4).Select(d => Convert.ToInt32(text.Substring(4 * d, 4), 2).ToString("X")));
            }

            // Sets the field directly instead of through AwgBitStreamValue, so the converted text
            // isn't sent back to the model.
            SetProperty(ref _value, text, nameof(AwgBitStreamValue));
            // Text set from the model counts as valid, so a pending error is cleared and
            // announced.
            if (_error == null) return;
            _error = null;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(AwgBitStreamValue)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The same single error is returned for any property name asked about.
        /// </summary>
        public IEnumerable GetErrors(string propertyName) => _error == null ? new string[0] : new[] { _error };
    }
}
