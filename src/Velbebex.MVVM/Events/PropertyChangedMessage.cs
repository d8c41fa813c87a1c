namespace Velbebex.MVVM.Events
{
    /// <summary>A message (for the event publisher) that a property of an object changed.</summary>
    public sealed class PropertyChangedMessage
    {
        public PropertyChangedMessage(object sender, string propertyName)
        {
            Sender = sender;
            PropertyName = propertyName;
        }

        public object Sender { get; }

        public string PropertyName { get; }
    }
}
