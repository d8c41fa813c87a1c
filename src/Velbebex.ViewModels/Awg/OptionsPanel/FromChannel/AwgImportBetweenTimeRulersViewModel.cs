/*
 * Exposes AwgChannelImport.ImportBetweenTimeRulers as a button command. That method falls back to
 * a whole-trace import when the rulers are off.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg.OptionsPanel.FromChannel
{
    /// <summary>Imports the chosen channel between the time rulers.</summary>
    public class AwgImportBetweenTimeRulersViewModel : ViewModelBase
    {
        public AwgImportBetweenTimeRulersViewModel(AwgChannelImport import)
        {
            ImportBetweenTimeRulers = new RelayCommand(() => import.ImportBetweenTimeRulers());
        }

        public ICommand ImportBetweenTimeRulers { get; }
    }
}
