namespace Velbebex.Services.Layouts
{
    /// <summary>
    /// Where the properties sheet and the options panel sit in the main window.
    /// </summary>
    public enum PanelPosition
    {
        /// <summary>Properties sheet and options panel on the left of the capture viewports.</summary>
        Left_Vertical,

        /// <summary>Properties sheet and options panel on the right of the capture viewports.</summary>
        Right_Vertical,
    }
}
