namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// Toolbar tile of the math channels tool. Pressing it opens the tool through the action its area
    /// registers under the tool key.
    /// </summary>
    public class MathChannelsToolbarViewModel : MoreToolsViewModelBase
    {
    }
}
