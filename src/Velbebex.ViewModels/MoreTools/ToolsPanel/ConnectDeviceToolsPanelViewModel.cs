namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tools-panel tile of the ConnectDevice tool. Pressing it opens the tool through the action registered under the tool key
    /// (see Bootstrap.RegisterCaptureModels); the star makes it a favourite.
    /// </summary>
    public class ConnectDeviceToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
