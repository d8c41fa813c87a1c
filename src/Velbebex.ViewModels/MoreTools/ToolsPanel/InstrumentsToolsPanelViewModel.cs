namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tools-panel tile of the Instruments tool. Pressing it opens the tool through the action registered under the tool key
    /// (see Bootstrap.RegisterCaptureModels); the star makes it a favourite.
    /// </summary>
    public class InstrumentsToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
