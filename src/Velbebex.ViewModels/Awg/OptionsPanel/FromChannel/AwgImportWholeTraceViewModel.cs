/*
 * Exposes AwgChannelImport.ImportWholeTrace as a button command for the from-channel panel.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg.OptionsPanel.FromChannel
{
    /// <summary>Imports the whole trace of the chosen channel.</summary>
    public class AwgImportWholeTraceViewModel : ViewModelBase
    {
        public AwgImportWholeTraceViewModel(AwgChannelImport import)
        {
            ImportWholeTrace = new RelayCommand(() => import.ImportWholeTrace());
        }

        public ICommand ImportWholeTrace { get; }
    }
}
