namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// Tile of the actions tool in the more-tools panel. Pressing it opens the tool through the
    /// action its area registers under the tool key; the star makes it a favourite.
    /// </summary>
    public class ActionsToolViewModel : MoreToolsViewModelBase
    {
    }
}
