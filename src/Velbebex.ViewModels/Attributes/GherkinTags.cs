namespace Velbebex.ViewModels.Attributes
{
    /// <summary>
    /// Test-scenario tags that views and dialogs carry through <see cref="GherkinTagAttribute"/>.
    /// </summary>
    public enum GherkinTags
    {
        UserNavigation,
        UIMiscellaneous
    }
}
