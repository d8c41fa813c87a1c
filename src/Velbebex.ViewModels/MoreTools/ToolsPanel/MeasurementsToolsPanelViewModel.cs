namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tile of the Measurements tool in the tools panel; it opens the tool through the action registered
    /// under the tool key.
    /// </summary>
    public class MeasurementsToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
