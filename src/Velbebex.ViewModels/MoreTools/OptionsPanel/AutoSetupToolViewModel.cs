namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// Tile of the auto setup tool in the more-tools options panel. Pressing it runs the action that
    /// Bootstrap.RegisterChannelsModels registers under the tool key.
    /// </summary>
    public class AutoSetupToolViewModel : MoreToolsViewModelBase
    {
    }
}
