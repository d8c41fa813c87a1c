namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>No trigger: every block is kept, starting at its first sample.</summary>
    public sealed class NoTriggerLocator : ITriggerLocator
    {
        public int FindTrigger(CaptureBlock block) => 0;
    }
}
