namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>The events an action can run on.</summary>
    public enum ActionEventType
    {
        /// <summary>A mask failed on a captured buffer.</summary>
        MaskFail,

        /// <summary>A measurement value breached its failure limits.</summary>
        MeasurementLimit,

        /// <summary>A buffer was captured.</summary>
        BufferCaptured
    }
}
