namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>What the sampling aims for: a sample count (Time) or a sample rate (Sample).</summary>
    public enum CaptureSampleMode
    {
        /// <summary>The sample count is the target; the rate follows from the collection time.</summary>
        Time,

        /// <summary>The sample rate is the target; the count follows from the collection time.</summary>
        Sample
    }
}
