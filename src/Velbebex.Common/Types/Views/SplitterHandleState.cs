namespace Velbebex.Common.Types.Views
{
    /// <summary>What a viewport splitter's handle is doing.</summary>
    public enum SplitterHandleState
    {
        /// <summary>The ratio moved during a drag.</summary>
        None,

        /// <summary>A drag started (button pressed on the handle).</summary>
        Start,

        /// <summary>The drag ended (button released).</summary>
        Stop,

        /// <summary>The ratio changed with no drag going on (set by the view model).</summary>
        Changed
    }
}
