namespace GarraRioViews
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Gdk;
    using Gtk;
    using Velbebex.Helpers.Extensions;
    using Velbebex.Services.Helpers;
    using GarraRio.GTK.Controls.Themed;
    
    // A helper class to scroll a themed scrolled window so that the requested widget is in the center of its viewport
    internal sealed class SliderHostScroller : IContainerHost<ThemedSlider>
    {
        public ThemedSlider HostContainer { get; set; }

        public void BringWidgetsIntoSight(IEnumerable<Widget> widgets, Container hostWindow)
        {
            ScrollToWidgets(widgets, hostWindow, 0);
        }

        /// <summary>
        /// Scroll the Scrollbar if necessary to make targetWidget visible using an offset
        /// </summary>
        public void ScrollToWidgets(IEnumerable<Widget> widgets, Container hostWindow, int offsetFromTop)
        {
            // The sequence is enumerated only once; an array is reused as is.
            var widgetArray = (widgets as Widget[]) ?? widgets.ToArray();

            // Widgets might not be rendered yet, ignore these cases
            widgetArray = widgetArray.WhereNotNull().ToArray();

            if (!widgetArray.Any())
                return;

            // Every widget must lie inside HostContainer, or their allocations are in another
            // coordinate space and the scroll target would be meaningless.
            if (widgetArray.Any(v => !v.IsAncestor(HostContainer)))
            {
                throw new ArgumentException("targetWidgets");
            }

            // With a single widget, its top edge minus the offset becomes the scroll position.
            if (widgetArray.Count() == 1)
            {
                // only one scroll
                var widgetCenter = widgetArray.First().Allocation.Top;

                HostContainer.ScrollToPoint(widgetCenter - offsetFromTop);
            }
            else
            {
                // major case
                var minWidget = widgetArray.ElementAtMin(v => v.Allocation.Y);
                var maxWidget = widgetArray.ElementAtMax(v => v.Allocation.Y);
                var minWidgetTop = minWidget.Allocation.Y;
                var maxWidgetBottom = maxWidget.Allocation.Y + maxWidget.AllocatedHeight;

                // current visible location
                var scrollerHeight = HostContainer.AllocatedHeight;
                var viewPanelHeight = hostWindow.AllocatedHeight;

                var offset = CommonUiHelper.GetYOffsetScrollValueBetweenWidgets(minWidgetTop, maxWidgetBottom,
                    scrollerHeight, viewPanelHeight);

                HostContainer.ScrollToPoint((int)offset - offsetFromTop);
            }
        }
    }
}
