namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tools-panel tile of the full-screen mode tool.
    /// </summary>
    public class FullscreenModeToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
