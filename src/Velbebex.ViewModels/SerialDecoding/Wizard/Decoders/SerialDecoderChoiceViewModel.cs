/*
 * One protocol button. Selecting it asks the model to switch the edit to that protocol, and it
 * reads as selected when the edited decoder's protocol equals its name.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Decoders
{
    /// <summary>One protocol button on wizard page 1.</summary>
    public class SerialDecoderChoiceViewModel : ViewModelBase
    {
        private readonly SerialDecodingModel _model;

        public SerialDecoderChoiceViewModel(SerialDecodingModel model, string protocol)
        {
            _model = model;
            Name = protocol;
            SelectCommand = new RelayCommand(() => _model.SetEditingProtocol(protocol));
        }

        public string Name { get; }

        /// <summary>
        /// False when nothing is being edited.
        /// </summary>
        public bool IsSelected => _model.Editing?.Decoder.Protocol == Name;

        public ICommand SelectCommand { get; }
    }
}
