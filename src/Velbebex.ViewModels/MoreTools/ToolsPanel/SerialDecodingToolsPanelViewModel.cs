namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// Tile of the serial decoding tool in the tools panel. Pressing it runs the action that
    /// Bootstrap.RegisterSerialModels registers under the tool key (opens the decoder wizard).
    /// </summary>
    public class SerialDecodingToolsPanelViewModel : MoreToolsViewModelBase
    {
    }
}
