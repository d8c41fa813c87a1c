using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>What an action's callbacks run with: the event, its source and the buffer concerned.</summary>
    public class ActionContext
    {
        public ActionContext(ActionEventType eventType, string source, CaptureBuffer buffer)
        {
            EventType = eventType;
            Source = source;
            Buffer = buffer;
        }

        public ActionEventType EventType { get; }

        /// <summary>The mask name or measurement key that raised the event, or null.</summary>
        public string Source { get; }

        public CaptureBuffer Buffer { get; }
    }
}
