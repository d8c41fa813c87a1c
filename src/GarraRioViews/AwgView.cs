/*
 * Assembles the whole screen, with the toolbar in the top row. Below it is a grid holding the
 * options panel on the left and, on the right, a Layout containing the graph and the zoom
 * overview. All child views are created through the view locator from the view model's sub view
 * models and are owned by one CompositeDisposable. The graph and the zoom overview are both placed
 * at 0,0 of the Layout. This grid is themed with the background class, then shown, then the view
 * model is invalidated. Each draw recomputes the graph's requested size from the Layout's
 * allocation.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Cairo;
using Gdk;
using Gtk;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace GarraRioViews
{
    internal sealed class AwgView : Grid
    {
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// A Layout is used so the graph and the zoom overview can share position 0,0.
        /// </summary>
        private readonly Layout graphLayout;
        /// <summary>
        /// This field is assigned only when the locator returns a Widget for the graph, and OnDrawn
        /// sizes it.
        /// </summary>
        private readonly Widget graphWidget;

        /// <summary>
        /// This is a stylesheet template whose double-brace colour names are substituted before
        /// use. Only the background class is given to this widget, in the constructor below.
        /// </summary>
        private const string ThemeCss = @"
.background {
  background-color: {{OptionPanelBackgroundColor}};
}
.entry_normal_text {
  color: {{MainWindowForegroundColor}}; ;
}";

        public AwgView(AwgViewModel viewModel)
        {
            var centreGrid = new Grid();

            if (this.viewLocator.CreateView<AwgToolBarViewModel>(viewModel.AwgToolBar)
               is Widget toolbarWidget)
            {
                this.disposables.Add(toolbarWidget);
                this.Attach(toolbarWidget,
                               0,
                               0,
                               1,
                               1);
            }

            if (this.viewLocator.CreateView<AwgOptionsPanelViewModel>(viewModel.AwgOptionsPanel)
               is Widget awgOptionsPanelWidget)
            {
                this.disposables.Add(awgOptionsPanelWidget);
                centreGrid.Attach(awgOptionsPanelWidget,
                                  0,
                                  0,
                                  1,
                                  1);
            }

            graphLayout = new Layout(null,
                           null);
            // The graph Layout takes column 1 of the centre grid, to the right of the options
            // panel in column 0.
            centreGrid.Attach(graphLayout,
                              1,
                              0,
                              1,
                              1);
            if (this.viewLocator.CreateView<AwgGraphViewModel>(viewModel.AwgGraph)
               is Widget createdGraphWidget)
            {
                this.graphWidget = createdGraphWidget;
                this.disposables.Add(this.graphWidget);
                graphLayout.Add(this.graphWidget);
            }

            if (this.viewLocator.CreateView<Velbebex.ViewModels.Awg.ZoomOverview.AwgZoomOverviewViewModel>(viewModel
                                                                       .AwgZoomOverview)
               is Widget zoomOverviewWidget)
            {
                this.disposables.Add(zoomOverviewWidget);
                // The zoom overview is placed at the Layout's origin, the same place the graph
                // widget was added.
                graphLayout.Put(zoomOverviewWidget,
                      0,
                      0);
            }

            // The centre grid goes in row 1, beneath the toolbar in row 0.
            Attach(centreGrid,
                   0,
                   1,
                   1,
                   1);

            var variableSubstitutionEngine = new VariableSubstitutionEngine();

            // Registers $disabled as "insensitive" for the GtkVersion 3.18 entry and "disabled"
            // otherwise, as the other themed views do.
            variableSubstitutionEngine.Define("disabled",
                                               new List<VariableMapping>
                                               {
                                                   new VariableMapping(new GtkVersion(3,
                                                                                18),
                                                                       "insensitive"),
                                                   new VariableMapping(default,
                                                                       "disabled")
                                               });

            var themeApplicationStrategy = new ThemeCssProvider(AwgView.ThemeCss,
                                                     variableSubstitutionEngine);
            this.disposables.Add(themeApplicationStrategy);
            themeApplicationStrategy.ThemeWidget(this,
                                                 new[]
                                                 {
                                                     "background"
                                                 }, false);

            ShowAll();
            viewModel.Invalidate();
        }

        protected override bool OnDrawn(Context cr)
        {
            // For example, a Layout allocated 800 by 500 makes the graph request 794 by 497,
            // leaving 6 pixels of width and 3 of height free. A Layout gives its children their
            // requested size, so these requests are what size the graph on each draw.
            var maxGraphWidth = graphLayout.AllocatedWidth - 6;
            var maxOptionsPanelHeight = graphLayout.AllocatedHeight - 3;

            graphWidget.HeightRequest = maxOptionsPanelHeight;
            graphWidget.WidthRequest = maxGraphWidth;

            return base.OnDrawn(cr);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
