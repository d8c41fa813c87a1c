/*
 * Arranges one indicator view per channel status in a single row or a single column, whichever
 * fits the current aspect ratio. Indicator views are obtained from the view locator by the runtime
 * type of each channel view model. Any change to the channel collection discards and rebuilds
 * every indicator. Size allocations do two things: the first one sends a ratio request to the view
 * model, and later ones re-lay the existing children when the orientation flips. The theme
 * provider, the child views and the event hooks are all released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Gtk;
using GarraRio.GTK.ConnectDetect;
using Velbebex.Common.Types.ConnectDetectViewports;
using Velbebex.Common.Types.Drawing;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

using Velbebex.ViewModels.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports;

using Grid = Gtk.Grid;
using Orientation = Gtk.Orientation;
using System.Reactive.Disposables;

namespace GarraRioViews;

/// <summary>
///     A view displaying connect-detect information
/// </summary>
[SuppressMessage("ReSharper", "UnusedVariable")]
internal sealed class ConnectDetectChannelGridView : Grid
{
#region PRIVATE_READONLY_VARIABLES =========================================================

    private readonly ConnectDetectViewModel viewModel;

    private const string BackgroundFontSass = """

.background {
  background-color: {{OptionPanelBackgroundColor}};
}
.crv_normal_text {
  font-stretch: ultra-condensed;
  color: {{MainWindowForegroundColor}};
  padding: 0
}
.crv_normal_text:selected {
  background-color: {{TextBoxEnabledBorderColor}};
}
""";

#endregion

#region PRIVATE_VARIABLES ==================================================================

    private Grid drawingGrid;
    private Orientation lastOri;
    /// <summary>
    /// Stays false until the first size allocation, so the ratio request is sent only once.
    /// </summary>
    private bool firstInvalidate;

#endregion

#region DELEGATES AND EVENTS ===============================================================

    /// <summary>
    /// Holds the background theme provider for the lifetime of the view.
    /// </summary>
    private CompositeDisposable viewportAttachments = [];
    /// <summary>
    /// Holds the current indicator views; cleared on every rebuild.
    /// </summary>
    private readonly CompositeDisposable widgetAttachments = [];
    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

#endregion

#region CONSTRUCTORS AND DESTRUCTORS =======================================================

    public ConnectDetectChannelGridView(ConnectDetectViewModel vm)
    {
        viewModel = vm;

        // Taken before Construct because CalculateGridPosition uses it to place the first set of
        // indicators.
        lastOri = GetOrientation();

        Construct();
        HookEvents();

        viewModel.Invalidate();
    }

#endregion

#region PRIVATE_METHODS ====================================================================

    private void Construct()
    {
        drawingGrid = new Grid
        {
            ColumnHomogeneous = true,
            RowHomogeneous = true,
            Hexpand = true,
            Vexpand = true,
            MarginLeft = 10,
            MarginRight = 10,
            MarginTop = 10,
            MarginBottom = 10,
            ColumnSpacing = 10,
            RowSpacing = 10,
            ResizeMode = ResizeMode.Immediate
        };

        Add(drawingGrid);

        Widget[] channelLetterWidgets = CreateChannelLetterWidgets();

        AttachWidgetsToDrawingGrid(channelLetterWidgets);

        ThemeCssProvider themeManager = new(BackgroundFontSass);
        viewportAttachments.Add(themeManager);

        themeManager.ThemeWidget(this, "background");

        ShowAll();
    }

    private void ResetChannelLetterGridWidget()
    {
        // Remove old widget
        while (drawingGrid.Children.Length != 0)
        {
            drawingGrid.Remove(drawingGrid.Children[0]);
        }

        // Dispose the removed widgets
        widgetAttachments.Clear();

        Widget[] widgets = CreateChannelLetterWidgets();

        AttachWidgetsToDrawingGrid(widgets);
    }

    private Widget[] CreateChannelLetterWidgets()
    {
        Widget[] widgets = new Widget[viewModel.ChannelStatuses.Count];

        for (int index = 0; index < viewModel.ChannelStatuses.Count; index++)
        {
            ConnectDetectChannelIndicatorViewModel channelStatus = viewModel.ChannelStatuses[index];

            Widget channelLetterWidget = viewLocator.CreateView(channelStatus.GetType(), [channelStatus]) as Widget;

            // Registering each view here means it is disposed on the next rebuild or on Dispose.
            widgetAttachments.Add(channelLetterWidget);

            widgets[index] = channelLetterWidget;
        }

        return widgets;
    }

    private void AttachWidgetsToDrawingGrid(IReadOnlyList<Widget> widgets)
    {
        for (int index = 0; index < widgets.Count; index++)
        {
            Point layoutPosition = CalculateGridPosition(index);

            drawingGrid.Attach(widgets[index], layoutPosition.X, layoutPosition.Y, 1, 1);
        }
    }

    private Orientation GetOrientation()
    {
        // Only a strictly taller-than-wide allocation gives Vertical; a square one counts as
        // Horizontal.
        return AllocatedWidth < AllocatedHeight ? Orientation.Vertical : Orientation.Horizontal;
    }

    private Point CalculateGridPosition(int itemNumber)
    {
        // Item 2 goes to column 0, row 2 in a column, or to column 2, row 0 in a row.
        return lastOri == Orientation.Vertical
                   ? new Point(0, itemNumber)
                   : new Point(itemNumber, 0);
    }

    private void HookEvents()
    {
        // Any kind of collection change, even a single add or move, triggers a full rebuild.
        viewModel.ChannelStatuses.CollectionChanged += ChannelCountUpdated;
        this.SizeAllocated += HandleSizeAllocated;
    }

    private void ChannelCountUpdated(object sender, NotifyCollectionChangedEventArgs e)
    {
        ResetChannelLetterGridWidget();
    }

    private void HandleSizeAllocated(object o, SizeAllocatedArgs args)
    {
        if (!firstInvalidate)
        {
            firstInvalidate = true;

            // For example, a first allocated height of 150 requests a ratio of 0.5.
            Double newRatio = 75.0 / AllocatedHeight;

            viewModel.RatioChangeRequest.Execute(newRatio);
        }

        Orientation newOrientation = GetOrientation();

        // If the orientation has not changed, the existing placement is kept and nothing is
        // re-attached.
        if (newOrientation == lastOri)
        {
            return;
        }

        lastOri = newOrientation;

        // A Stack enumerates in reverse push order, so ToList re-attaches the widgets in the
        // reverse of the order Children returned them.
        Stack<Widget> children = new();

        while (drawingGrid.Children.Length != 0)
        {
            children.Push(drawingGrid.Children[0]);

            drawingGrid.Remove(drawingGrid.Children[0]);
        }

        AttachWidgetsToDrawingGrid(children.ToList());
    }

    private void UnhookEvents()
    {
        viewModel.ChannelStatuses.CollectionChanged -= ChannelCountUpdated;
        this.SizeAllocated -= HandleSizeAllocated;
    }

#endregion

#region PROTECTED_OVERRIDE_METHODS =========================================================

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            viewportAttachments.Dispose();
            widgetAttachments.Dispose();

            // Detaching the handlers stops collection changes from rebuilding this grid after it
            // is disposed.
            UnhookEvents();
        }

        base.Dispose(disposing);
    }

#endregion
}
