/*
 * Builds the references panel body from an add section and a manage section that are given the
 * same reference-waveforms model. Disposing the body disposes both sections, which lets them
 * release what they hold on that model.
 */
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>The reference waveforms panel body: the add and manage sections.</summary>
    public class ReferenceWaveformViewModel : ViewModelBase
    {
        public ReferenceWaveformViewModel(ReferenceWaveformsModel model)
        {
            AddSectionViewModel = new ReferenceWaveformAddSectionViewModel(model);
            ManageSectionViewModel = new ReferenceWaveformManageSectionViewModel(model);
        }

        public ReferenceWaveformAddSectionViewModel AddSectionViewModel { get; }
        public ReferenceWaveformManageSectionViewModel ManageSectionViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AddSectionViewModel.Dispose();
                ManageSectionViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
