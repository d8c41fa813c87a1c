using System;

namespace GarraRio.GTK.Helpers.Events
{
    /// <summary>A request raised by a widget to its host.</summary>
    public class WidgetRequestEventArgs : EventArgs
    {
    }
}
