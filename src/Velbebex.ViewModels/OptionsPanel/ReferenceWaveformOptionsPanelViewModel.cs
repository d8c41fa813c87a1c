/*
 * Wraps the reference waveform view model for the options panel, building it over the
 * ReferenceWaveformsModel and disposing it when the panel is disposed; the model itself is not
 * disposed here.
 */
using Velbebex.GarraRio.Model.Maths;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.ReferenceWaveforms;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>The reference waveforms options panel.</summary>
    public class ReferenceWaveformOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public ReferenceWaveformOptionsPanelViewModel(ReferenceWaveformsModel model)
        {
            ReferenceWaveformViewModel = new ReferenceWaveformViewModel(model);
        }

        public ReferenceWaveformViewModel ReferenceWaveformViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ReferenceWaveformViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
