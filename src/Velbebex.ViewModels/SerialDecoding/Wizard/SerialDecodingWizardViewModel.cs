using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace Velbebex.ViewModels.SerialDecoding.Wizard
{
    /// <summary>
    /// The add/edit decoder wizard lightbox: protocol, inputs and options, display. The pages edit
    /// the model's configuration being edited; Finish adds it (when new) and decodes it, Cancel
    /// adds no new decoder.
    /// </summary>
    public class SerialDecodingWizardViewModel : TabbedLightboxViewModel
    {
        private readonly SerialDecodingModel _model;

        public SerialDecodingWizardViewModel(SerialDecodingModel model)
            : base("SerialDecoding.Wizard.Title",
                   new SerialDecodingDecodersViewModel(model),
                   new SerialDecodingConfigurationViewModel(model),
                   new SerialDecodingDisplayViewModel(model))
        {
            _model = model;
        }

        protected override void OnFinished()
        {
            base.OnFinished();
            _model.FinishEditing();
        }
    }
}
