namespace Velbebex.GarraRio.Model.Triggers
{
    /// <summary>
    /// A threshold crossing (Rising: upwards) or window change (Rising: entering) at a sample index.
    /// </summary>
    public readonly struct TriggerEdge
    {
        public TriggerEdge(int index, bool rising)
        {
            Index = index;
            Rising = rising;
        }

        public int Index { get; }

        public bool Rising { get; }
    }
}
