using System;

namespace GarraRio.GTK.Helpers.Events
{
    /// <summary>A notification raised by a widget to its host.</summary>
    public class WidgetNotifyEventArgs : EventArgs
    {
    }
}
