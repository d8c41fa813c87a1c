namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// More-tools list entry of the Instruments tool. Pressing it opens the tool through the action registered under the tool key
    /// (see Bootstrap.RegisterCaptureModels); the star makes it a favourite.
    /// </summary>
    public class InstrumentsToolViewModel : MoreToolsViewModelBase
    {
    }
}
