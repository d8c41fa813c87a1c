namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>
    /// One column of a mask: at a time (seconds from the trigger) the allowed band from Lower to Upper.
    /// </summary>
    public readonly struct MaskPoint
    {
        public MaskPoint(double time, double lower, double upper)
        {
            Time = time;
            Lower = lower;
            Upper = upper;
        }

        public double Time { get; }

        public double Lower { get; }

        public double Upper { get; }
    }
}
