/*
 * One editable row of the scaling table, holding input and output as raw text. An edit that
 * changes the text is reported to the owning table through OnRowEdited. The owner in turn sets the
 * row's validity and deletability through the internal setters, and the delete command hands the
 * row back to the owner.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// One row of the scaling table: input and output as typed, each with its check.
    /// </summary>
    public class ProbeScalingTableRowViewModel : ViewModelBase
    {
        private readonly ProbesScalingTableViewModel _owner;
        private string _inputValue;
        private string _outputValue;
        /// <summary>
        /// Both flags start true, so a new row shows no error until the owner judges it.
        /// </summary>
        private bool _isInputValid = true;
        private bool _isOutputValid = true;
        private bool _isNotLastRow;

        public ProbeScalingTableRowViewModel(ProbesScalingTableViewModel owner, string input, string output)
        {
            _owner = owner;
            // Null becomes empty here and in the setters, so IsEmpty and the owner never see null.
            _inputValue = input ?? string.Empty;
            _outputValue = output ?? string.Empty;
            DeleteRow = new RelayCommand(() => _owner.Delete(this));
        }

        public string InputValue
        {
            get => _inputValue;
            set
            {
                // SetProperty returns false for an unchanged value, so re-entering the same text
                // does not notify the owner.
                if (SetProperty(ref _inputValue, value ?? string.Empty)) _owner.OnRowEdited(this);
            }
        }

        public string OutputValue
        {
            get => _outputValue;
            set
            {
                if (SetProperty(ref _outputValue, value ?? string.Empty)) _owner.OnRowEdited(this);
            }
        }

        public bool IsEmpty => string.IsNullOrWhiteSpace(_inputValue) && string.IsNullOrWhiteSpace(_outputValue);

        public bool IsInputValid
        {
            get => _isInputValid;
            internal set => SetProperty(ref _isInputValid, value);
        }

        public bool IsOutputValid
        {
            get => _isOutputValid;
            internal set => SetProperty(ref _isOutputValid, value);
        }

        /// <summary>Every row but the trailing empty one can be deleted.</summary>
        public bool IsNotLastRow
        {
            get => _isNotLastRow;
            internal set => SetProperty(ref _isNotLastRow, value);
        }

        public ICommand DeleteRow { get; }
    }
}
