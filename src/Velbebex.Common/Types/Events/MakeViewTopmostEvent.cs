namespace Velbebex.Common.Types.Events
{
    /// <summary>Asks the window that shows a view to bring it to the front.</summary>
    public sealed class MakeViewTopmostEvent
    {
        public MakeViewTopmostEvent(object viewToBeMadeTopmost)
        {
            ViewToBeMadeTopmost = viewToBeMadeTopmost;
        }

        /// <summary>The view model of the view to raise.</summary>
        public object ViewToBeMadeTopmost { get; }
    }
}
