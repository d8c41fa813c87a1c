namespace Velbebex.Interfaces.UI.UIMessages
{
    /// <summary>Whether a confirmation offers the "do not display this again" box.</summary>
    public enum DoNotDisplayAgainOption
    {
        /// <summary>The question is asked every time.</summary>
        DisableFeedback,

        /// <summary>The user may tick the box; the question is then not asked again and the answer is yes.</summary>
        EnableFeedback
    }
}
