using System;

namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>A mask failed on a buffer.</summary>
    public class MaskFailedEventArgs : EventArgs
    {
        public MaskFailedEventArgs(Mask mask, object buffer)
        {
            Mask = mask;
            Buffer = buffer;
        }

        public Mask Mask { get; }

        /// <summary>The buffer that failed (a capture buffer), or null.</summary>
        public object Buffer { get; }
    }
}
