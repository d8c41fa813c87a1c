namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>The font size steps of the decoded table.</summary>
    public enum AvailableFontOptions
    {
        Small,
        Medium,
        Large,
        XLarge,
        XxLarge
    }
}
