namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>The save dialog of the measurement log file; FilePath is the chosen path.</summary>
    public class MeasurementsLoggingFilePathDialogViewModel : FileDialogViewModelBase
    {
        public MeasurementsLoggingFilePathDialogViewModel(string filePath = null)
        {
            FilePath = filePath;
        }

        protected override bool OnExecute() => true;
    }
}
