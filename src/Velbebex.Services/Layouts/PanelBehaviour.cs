namespace Velbebex.Services.Layouts
{
    /// <summary>
    /// Whether the options panel takes its own room beside the viewports or floats over them.
    /// </summary>
    public enum PanelBehaviour
    {
        /// <summary>The panel has its own column and the viewports make room for it.</summary>
        Embedded,

        /// <summary>The panel floats over the viewports.</summary>
        NotEmbedded,
    }
}
