namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>The outcome of the last test of a mask.</summary>
    public enum MaskResult
    {
        None,
        Pass,
        Fail
    }
}
