namespace Velbebex.Interfaces.DalDefinitions
{
    /// <summary>
    /// Input coupling of an analog channel. The stand-in device offers AC (Ac1M) and DC (Dc1M).
    /// </summary>
    public enum Coupling
    {
        Unknown,
        Ac,
        Ac1M,
        Dc50R,
        Dc1M,
        Dc10M,
        Gnd
    }
}
