using System;
using System.Collections;
using System.ComponentModel;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>
    /// A bit stream typed as binary or hex text; a valid stream fills the buffer at the logic
    /// levels, an invalid one is reported through <see cref="INotifyDataErrorInfo"/>.
    /// </summary>
    public abstract class AwgBitStreamViewModelBase : ViewModelBase, INotifyDataErrorInfo
    {
        private readonly bool _hex;
        private string _value = string.Empty;
        private string _error;

        protected AwgBitStreamViewModelBase(AwgEditorModel model, bool hex)
        {
            Model = model;
            _hex = hex;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected AwgEditorModel Model { get; }

        public string AwgBitStreamValue
        {
            get => _value;
            set
            {
                if (!SetProperty(ref _value, value ?? string.Empty)) return;
                string error = Model.SetBitStream(_value, _hex) ? null : (_hex ? "SigGen.HexLabel" : "SigGen.BinaryLabel");
                if (error != _error)
                {
                    _error = error;
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(AwgBitStreamValue)));
                }
            }
        }

        public bool HasErrors => _error != null;

        public IEnumerable GetErrors(string propertyName) => _error == null ? new string[0] : new[] { _error };
    }
}
