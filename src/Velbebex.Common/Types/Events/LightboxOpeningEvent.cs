namespace Velbebex.Common.Types.Events
{
    /// <summary>Published when a lightbox (a modal overlay on the main window) opens.</summary>
    public sealed class LightboxOpeningEvent
    {
        private LightboxOpeningEvent(object content)
        {
            Content = content;
        }

        /// <summary>The view model shown in the lightbox, when known.</summary>
        public object Content { get; }

        public static LightboxOpeningEvent CreateOpeningEvent(object content = null)
        {
            return new LightboxOpeningEvent(content);
        }
    }
}
