namespace Velbebex.GarraRio.Reactive.SerialDecoding.Protocol.Options
{
    /// <summary>The parity bit of a UART frame.</summary>
    public enum ParityOption
    {
        None,
        Odd,
        Even
    }
}
