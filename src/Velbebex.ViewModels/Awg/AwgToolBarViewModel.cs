/*
 * Builds one view model per toolbar button over the same editor model and exposes them for
 * binding. It holds no state of its own and handles no events; each button's behaviour lives in
 * its own view model.
 */
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.Toolbar;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>The AWG editor toolbar: export, import, modes, apply, clear, zoom, redo and undo.</summary>
    public class AwgToolBarViewModel : ViewModelBase
    {
        /// <summary>
        /// All buttons are created once here and share the single model instance, so an action from
        /// one button is seen by the others through that model.
        /// </summary>
        public AwgToolBarViewModel(AwgEditorModel model)
        {
            AwgExportViewModel = new AwgExportViewModel(model);
            AwgImportViewModel = new AwgImportViewModel(model);
            AwgInteractionModeViewModel = new AwgInteractionModeViewModel(model);
            AwgApplyViewModel = new AwgApplyViewModel(model);
            AwgClearViewModel = new AwgClearViewModel(model);
            AwgZoomOverviewShowingViewModel = new AwgZoomOverviewShowingViewModel(model);
            AwgRedoViewModel = new AwgRedoViewModel(model);
            AwgUndoViewModel = new AwgUndoViewModel(model);
        }

        /// <summary>
        /// Get-only and set in the constructor, so none of these properties needs change
        /// notification.
        /// </summary>
        public AwgExportViewModel AwgExportViewModel { get; }

        public AwgImportViewModel AwgImportViewModel { get; }

        public AwgInteractionModeViewModel AwgInteractionModeViewModel { get; }

        public AwgApplyViewModel AwgApplyViewModel { get; }

        public AwgClearViewModel AwgClearViewModel { get; }

        public AwgZoomOverviewShowingViewModel AwgZoomOverviewShowingViewModel { get; }

        public AwgRedoViewModel AwgRedoViewModel { get; }

        public AwgUndoViewModel AwgUndoViewModel { get; }
    }
}
