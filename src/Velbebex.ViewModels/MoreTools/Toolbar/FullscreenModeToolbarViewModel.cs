namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// Toolbar tile of the full-screen mode tool.
    /// </summary>
    public class FullscreenModeToolbarViewModel : MoreToolsViewModelBase
    {
    }
}
