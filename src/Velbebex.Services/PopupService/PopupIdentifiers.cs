namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Names a kind of popup; the close confirmation title is "PopupConfirmation_" + the name.
    /// </summary>
    public enum PopupIdentifiers
    {
        None,
        ToolBox,
        OptionsPanel,
        Calculator,
        ContextHelp
    }
}
