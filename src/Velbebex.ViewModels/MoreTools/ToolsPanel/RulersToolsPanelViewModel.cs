namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tile of the Rulers tool in the tools panel; it opens the tool through the action registered
    /// under the tool key.
    /// </summary>
    public class RulersToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
