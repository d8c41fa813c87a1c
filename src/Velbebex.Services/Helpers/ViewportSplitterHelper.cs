using System.Linq;

namespace Velbebex.Services.Helpers
{
    /// <summary>
    /// Whether a draggable splitter touches an edge of a viewport. Splitter i lies between column
    /// (or row) i and i + 1.
    /// </summary>
    public static class ViewportSplitterHelper
    {
        public static bool IsSplitterAbove(int row, int[] viewportRows, int[] splitters) => IsBefore(row, splitters);

        public static bool IsSplitterBelow(int row, int[] viewportRows, int[] splitters) => IsAfter(row, viewportRows, splitters);

        public static bool IsSplitterToLeft(int column, int[] viewportColumns, int[] splitters) => IsBefore(column, splitters);

        public static bool IsSplitterToRight(int column, int[] viewportColumns, int[] splitters) => IsAfter(column, viewportColumns, splitters);

        private static bool IsBefore(int index, int[] splitters) => index > 0 && splitters.Contains(index - 1);

        /// <summary>A splitter after the cell, with some viewport beyond it.</summary>
        private static bool IsAfter(int index, int[] cells, int[] splitters) =>
            splitters.Contains(index) && cells.Any(c => c > index);
    }
}
