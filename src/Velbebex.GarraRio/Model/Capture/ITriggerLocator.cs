namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// The seam for the trigger rules: the capture loop asks it where the trigger is in each
    /// block and where the buffer around it starts. The triggers model implements it and is
    /// registered in its place.
    /// </summary>
    public interface ITriggerLocator
    {
        /// <summary>
        /// Index of the trigger sample in <paramref name="block"/> (volts at the input, per
        /// channel), or -1 when the block holds no trigger and should be dropped. The block holds
        /// two buffers' worth of samples; only triggers around which a buffer of
        /// <paramref name="bufferLength"/> samples fits are found.
        /// </summary>
        int FindTrigger(CaptureBlock block, int bufferLength);

        /// <summary>Index in the block of the first sample of the buffer around the trigger.</summary>
        int BufferStart(int triggerIndex, int bufferLength, double sampleInterval);

        /// <summary>Rapid capture: triggered buffers (segments) taken per capture, at least 1.</summary>
        int Segments { get; }

        /// <summary>Arms the trigger for a new capture; the engine calls it when it starts, before its thread runs.</summary>
        void Rearm();
    }
}
