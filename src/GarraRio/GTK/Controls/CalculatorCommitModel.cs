namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// When the calculator writes the typed value to its view model.
    /// </summary>
    public enum CalculatorCommitModel
    {
        /// <summary>Every valid keystroke is written at once.</summary>
        Continuous,

        /// <summary>Like <see cref="Continuous"/>: the value follows the typing.</summary>
        Eager,

        /// <summary>Like <see cref="Continuous"/>.</summary>
        Immediate,

        /// <summary>The value is written when the calculator closes.</summary>
        OnClose,

        /// <summary>The value is written when the calculator is hidden (finished).</summary>
        WhenFinished,

        /// <summary>The value is written once, when editing ends.</summary>
        CommitOnce,

        /// <summary>The value is written when the entry loses focus.</summary>
        OnLostFocus
    }
}
