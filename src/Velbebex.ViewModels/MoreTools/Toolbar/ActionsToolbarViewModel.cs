namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// Toolbar tile of the actions tool. Pressing it opens the tool through the action its area
    /// registers under the tool key.
    /// </summary>
    public class ActionsToolbarViewModel : MoreToolsViewModelBase
    {
    }
}
