namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>What starts the generator when its trigger is on.</summary>
    public enum TriggerSource
    {
        ScopeTrigger,
        External,
        Manual
    }
}
