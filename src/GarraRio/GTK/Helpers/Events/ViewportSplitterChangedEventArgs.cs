using System;
using Velbebex.Common.Types.Views;

namespace GarraRio.GTK.Helpers.Events
{
    /// <summary>A viewport splitter moved or was grabbed or released: its ratio and handle state.</summary>
    public class ViewportSplitterChangedEventArgs : EventArgs
    {
        public ViewportSplitterChangedEventArgs(double ratio, SplitterHandleState state)
        {
            Ratio = ratio;
            State = state;
        }

        /// <summary>The splitter's position as a fraction (0..1) of the grid.</summary>
        public double Ratio { get; }

        public SplitterHandleState State { get; }
    }
}
