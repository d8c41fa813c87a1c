/*
 * Groups the mask editor's toolbar sections. Each section is a separate view model built on the
 * same MasksModel instance and owned by this one. They are created together in the constructor and
 * disposed together with the toolbar. The toolbar itself reacts to no model change; each section
 * follows the model on its own.
 */
using Velbebex.GarraRio.Model.Masks;
using Velbebex.ViewModels.Masks.Toolbar;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>The editor's toolbar: import, export, interaction mode, apply and close.</summary>
    public class MasksToolBarViewModel : MasksModelViewModelBase
    {
        public MasksToolBarViewModel(MasksModel model = null) : base(model)
        {
            // Each section gets Model as held by the base class, not the raw constructor argument,
            // which may be null.
            MasksImportViewModel = new MasksImportViewModel(Model);
            MasksExportViewModel = new MasksExportViewModel(Model);
            MasksInteractionModeViewModel = new MasksInteractionModeViewModel(Model);
            MasksApplyAndCloseViewModel = new MasksApplyAndCloseViewModel(Model);
        }

        public MasksImportViewModel MasksImportViewModel { get; }

        public MasksExportViewModel MasksExportViewModel { get; }

        public MasksInteractionModeViewModel MasksInteractionModeViewModel { get; }

        public MasksApplyAndCloseViewModel MasksApplyAndCloseViewModel { get; }

        protected override void OnModelChanged(string propertyName)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Every section is disposed here, since the toolbar created them and nothing else
                // holds them.
                MasksImportViewModel.Dispose();
                MasksExportViewModel.Dispose();
                MasksInteractionModeViewModel.Dispose();
                MasksApplyAndCloseViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
