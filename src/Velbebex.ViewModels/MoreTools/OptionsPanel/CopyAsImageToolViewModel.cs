namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// Tile of the copy as image tool in the more-tools panel. Pressing it opens the tool through the action the files and settings areas
    /// register under the tool key; the star makes it a favourite.
    /// </summary>
    public class CopyAsImageToolViewModel : MoreToolsViewModelBase
    {
    }
}
