namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tile of the auto setup tool in the tools panel. Pressing it runs the action that
    /// Bootstrap.RegisterChannelsModels registers under the tool key.
    /// </summary>
    public class AutoSetupToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
