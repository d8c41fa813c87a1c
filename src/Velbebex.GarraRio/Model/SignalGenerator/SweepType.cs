namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>Direction of a frequency sweep.</summary>
    public enum SweepType
    {
        Up,
        Down,
        UpDown
    }
}
