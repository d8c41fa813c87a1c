namespace Velbebex.Services.Dialogs
{
    /// <summary>How a dialog ended.</summary>
    public enum Result
    {
        /// <summary>No answer yet, or the dialog was not shown.</summary>
        None,

        /// <summary>Closed without a yes or no (e.g. the window was closed).</summary>
        Unspecified,

        /// <summary>Yes, OK, Apply or Accept.</summary>
        Affirmative,

        /// <summary>No, Cancel, Close or Reject.</summary>
        Negative,

        /// <summary>A file dialog was confirmed.</summary>
        Ok,

        /// <summary>A file dialog was cancelled.</summary>
        Cancel,
    }
}
