namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>No trigger: every block is kept, starting at its first sample.</summary>
    public sealed class NoTriggerLocator : ITriggerLocator
    {
        public int FindTrigger(CaptureBlock block, int bufferLength) => 0;

        public int BufferStart(int triggerIndex, int bufferLength, double sampleInterval) => 0;

        public int Segments => 1;

        public void Rearm()
        {
        }
    }
}
