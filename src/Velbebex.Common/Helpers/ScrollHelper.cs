namespace Velbebex.Common.Helpers
{
    /// <summary>Arithmetic of scrolling a band of content into view.</summary>
    public static class ScrollHelper
    {
        /// <summary>
        /// The scroll position that shows the band [top, bottom) of content inside a viewport of
        /// <paramref name="viewportHeight"/> when the content is <paramref name="contentHeight"/> tall:
        /// the band is centred when it fits and its top is shown when it does not; the result stays
        /// within [0, contentHeight - viewportHeight].
        /// </summary>
        public static double OffsetToShow(double top, double bottom, double viewportHeight, double contentHeight)
        {
            var band = bottom - top;
            var offset = band <= viewportHeight ? top - (viewportHeight - band) / 2 : top;
            var max = contentHeight - viewportHeight;
            if (offset > max)
            {
                offset = max;
            }

            return offset < 0 ? 0 : offset;
        }
    }
}
