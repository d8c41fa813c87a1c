using System;

namespace GarraRio.GTK.Helpers.Events
{
    /// <summary>
    /// A request to pass the keyboard focus to another control of a row: the index of the control
    /// that should take it (it may lie outside the row), and whether that control is cleared first.
    /// </summary>
    public class PassFocusActionEventArgs : EventArgs
    {
        public PassFocusActionEventArgs(int controlIndex, bool delete)
        {
            ControlIndex = controlIndex;
            Delete = delete;
        }

        public int ControlIndex { get; }

        public bool Delete { get; }
    }
}
