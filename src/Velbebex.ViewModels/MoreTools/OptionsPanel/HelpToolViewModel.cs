namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// Tile of the help tool in the more-tools panel. Pressing it opens the tool through the action the files and settings areas
    /// register under the tool key; the star makes it a favourite.
    /// </summary>
    public class HelpToolViewModel : MoreToolsViewModelBase
    {
    }
}
