namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tile of the vehicle details tool in the tools panel. Pressing it opens the tool through the action the files and settings areas
    /// register under the tool key; the star makes it a favourite.
    /// </summary>
    public class VehicleDetailsToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
