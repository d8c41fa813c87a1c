namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// The seam for the trigger rules: the capture loop asks it where the trigger is in each
    /// block. The triggers model implements it and is registered in its place.
    /// </summary>
    public interface ITriggerLocator
    {
        /// <summary>
        /// Index of the trigger sample in <paramref name="block"/> (volts at the input, per
        /// channel), or -1 when the block holds no trigger and should be dropped.
        /// </summary>
        int FindTrigger(CaptureBlock block);
    }
}
