namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// More-tools list entry of the ConnectDetect tool. Pressing it opens the tool through the action registered under the tool key
    /// (see Bootstrap.RegisterCaptureModels); the star makes it a favourite.
    /// </summary>
    public class ConnectDetectToolViewModel : MoreToolsViewModelBase
    {
    }
}
