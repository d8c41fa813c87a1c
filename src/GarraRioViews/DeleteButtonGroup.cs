using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews
{
    /// <summary>
    /// Up/down group whose up button shows a delete icon
    /// </summary>
    internal sealed class DeleteButtonGroup : UpDownGroup
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="childWidget">Widget shown beside the delete button</param>
        /// <param name="imageSize">Size of the delete icon</param>
        /// <param name="buttonWidth">The width of the button</param>
        /// <param name="largeRadius">Whether to use the larger border radius</param>
        /// <param name="showBorder">Whether to show border around the control or not</param>
        public DeleteButtonGroup(Widget childWidget, Velbebex.Common.Types.Drawing.Size imageSize, int buttonWidth = 25, bool largeRadius = false, bool showBorder = true)
            : base(childWidget, true, false, buttonWidth, largeRadius, showBorder, null, null)
        {
            // This replaces the base up button's image, so the delete icon is the only image that
            // button shows, at the requested size.
            UpButton.Image = new ThemedImage("IconsImages.Measurements_Delete_alpha_48x64", true, imageSize.Width, imageSize.Height);
        }

        /// <summary>
        /// The button that shows the delete icon
        /// </summary>
        public Button ThemedUpButton
        {
            // This exposes the base UpButton under a name that matches the delete styling; it is
            // the same instance, not a copy.
            get { return UpButton; }
        }
    }
}
