namespace Velbebex.Common.Types.Platform
{
    /// <summary>The button that closed a file, folder or message dialog.</summary>
    public enum DialogResults
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Abort,
        Retry,
        Ignore,
    }
}
