namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tools-panel tile of the actions tool. Pressing it opens the tool through the action its
    /// area registers under the tool key.
    /// </summary>
    public class ActionsToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
