/*
 * Builds wizard page 2 from the decoder in the model's current edit: one view model per input, and
 * one per option made by the option factory. Both lists are cleared and rebuilt whenever the model
 * raises EditingChanged, and that subscription ends on Dispose.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration
{
    /// <summary>Wizard page 2: the inputs and the options of the decoder being edited.</summary>
    public class SerialDecodingConfigurationViewModel : ValidatingTabViewModelBase
    {
        private readonly SerialDecodingModel _model;

        public SerialDecodingConfigurationViewModel(SerialDecodingModel model)
            : base("SerialDecoding.Wizard.Configuration")
        {
            _model = model;
            _model.EditingChanged += OnEditingChanged;
            Fill();
        }

        public ObservableCollection<DecoderInputViewModelBase> DecoderInputViewModels { get; } = new ObservableCollection<DecoderInputViewModelBase>();

        public ObservableCollection<AdvancedOptionViewModelBase> AdvancedOptions { get; } = new ObservableCollection<AdvancedOptionViewModelBase>();

        private void Fill()
        {
            DecoderInputViewModels.Clear();
            AdvancedOptions.Clear();
            // When nothing is being edited, both lists stay empty.
            var decoder = _model.Editing?.Decoder;
            if (decoder == null) return;
            // A parallel bus shows its first input on its own and the rest through the collection
            // view model, which never moves index 0.
            if (decoder is ParallelBusDecoder bus)
            {
                DecoderInputViewModels.Add(new EdgeDecoderInputViewModel(bus.Inputs[0]));
                DecoderInputViewModels.Add(new EdgeDecoderInputCollectionViewModel(bus));
            }
            else
            {
                // Every other decoder gets one view model per input, in the decoder's own order.
                foreach (var input in decoder.Inputs) DecoderInputViewModels.Add(new EdgeDecoderInputViewModel(input));
            }

            foreach (var option in decoder.Options) AdvancedOptions.Add(AdvancedOptionViewModelBase.Create(option));
        }

        private void OnEditingChanged(object sender, EventArgs e) => Fill();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.EditingChanged -= OnEditingChanged;
            base.Dispose(disposing);
        }
    }
}
