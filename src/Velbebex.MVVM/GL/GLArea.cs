namespace Velbebex.MVVM.GL
{
    /// <summary>Size helpers for drawing areas.</summary>
    public static class GLArea
    {
        /// <summary>The scale that fits a width by height picture into the given area, keeping its aspect.</summary>
        public static double FitScale(double width, double height, double areaWidth, double areaHeight) =>
            width <= 0 || height <= 0 ? 1.0 : System.Math.Min(areaWidth / width, areaHeight / height);
    }
}
