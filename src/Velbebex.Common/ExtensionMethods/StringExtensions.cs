namespace Velbebex.Common.ExtensionMethods
{
    /// <summary>Small helpers for texts shown in labels.</summary>
    public static class StringExtensions
    {
        /// <summary>The text, or an empty text for null (GTK labels take no null).</summary>
        public static string OrEmpty(this string text) => text ?? string.Empty;
    }
}
