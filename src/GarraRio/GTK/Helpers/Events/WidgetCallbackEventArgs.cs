using System;

namespace GarraRio.GTK.Helpers.Events
{
    /// <summary>A callback from a widget to its host, carrying a value.</summary>
    public class WidgetCallbackEventArgs<T> : EventArgs
    {
        public WidgetCallbackEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
