namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tile of the reset configuration tool in the tools panel. Pressing it runs the action that
    /// Bootstrap.RegisterChannelsModels registers under the tool key.
    /// </summary>
    public class ResetConfigurationToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
