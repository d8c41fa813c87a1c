/*
 * Builds wizard page 1 as one choice per protocol in the static protocol list. On each
 * EditingChanged it refreshes every choice, so that only the edited protocol's button reads as
 * selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Decoders
{
    /// <summary>Wizard page 1: the protocols on offer (UART, I²C, parallel bus).</summary>
    public class SerialDecodingDecodersViewModel : ValidatingTabViewModelBase
    {
        private readonly SerialDecodingModel _model;

        public SerialDecodingDecodersViewModel(SerialDecodingModel model)
            : base("SerialDecoding.Wizard.Protocol")
        {
            _model = model;
            // The list is fixed at construction; only the choices' selected state changes
            // afterwards.
            SerialDecoders = new ObservableCollection<SerialDecoderChoiceViewModel>(SerialDecoderConfiguration.Protocols.Select(p => new SerialDecoderChoiceViewModel(model, p)));
            _model.EditingChanged += OnEditingChanged;
        }

        public ObservableCollection<SerialDecoderChoiceViewModel> SerialDecoders { get; }

        private void OnEditingChanged(object sender, EventArgs e)
        {
            // A protocol switch changes which choice matches, so every choice re-reads IsSelected.
            foreach (var d in SerialDecoders) d.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.EditingChanged -= OnEditingChanged;
            base.Dispose(disposing);
        }
    }
}
