namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// Toolbar tile of the auto setup tool. Pressing it opens the tool through the action its area
    /// registers under the tool key.
    /// </summary>
    public class AutoSetupToolbarViewModel : MoreToolsViewModelBase
    {
    }
}
