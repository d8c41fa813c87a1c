using Velbebex.Common.Helpers;

namespace Velbebex.Services.Helpers
{
    /// <summary>Layout arithmetic the views share.</summary>
    public static class CommonUiHelper
    {
        /// <summary>
        /// The vertical scroll position that brings the widgets spanning [top, bottom) into the middle
        /// of a scroller <paramref name="scrollerHeight"/> high over content <paramref name="viewPanelHeight"/>
        /// high; the top of the band is kept in view when it is taller than the scroller.
        /// </summary>
        public static double GetYOffsetScrollValueBetweenWidgets(int top, int bottom, int scrollerHeight, int viewPanelHeight) =>
            ScrollHelper.OffsetToShow(top, bottom, scrollerHeight, viewPanelHeight);
    }
}
