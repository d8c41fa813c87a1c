/*
 * Wraps the maths channels library for the options panel as one child view model built over the
 * MathsModel, which this panel owns and disposes with itself.
 */
using Velbebex.GarraRio.Model.Maths;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.MathsChannels;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>The maths channels options panel: the library of maths channels.</summary>
    public class MathLibraryOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MathLibraryOptionsPanelViewModel(MathsModel model)
        {
            MathChannelCollectionsViewModel = new MathChannelCollectionsViewModel(model);
        }

        public MathChannelCollectionsViewModel MathChannelCollectionsViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            // Only the child is disposed; the MathsModel is not owned here.
            if (disposing) MathChannelCollectionsViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
