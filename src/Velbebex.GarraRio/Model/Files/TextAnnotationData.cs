namespace Velbebex.GarraRio.Model.Files
{
    /// <summary>
    /// A text note on the graph as a file keeps it: its text, its place as proportions (0 to 1)
    /// of the drawing area, and its size in pixels.
    /// </summary>
    public sealed class TextAnnotationData
    {
        public TextAnnotationData(string text, double x, double y, double width, double height)
        {
            Text = text ?? string.Empty;
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public string Text { get; }

        public double X { get; }

        public double Y { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
