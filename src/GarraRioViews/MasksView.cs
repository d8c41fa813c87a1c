/*
 * Assembles the masks window. The toolbar goes on row 0. Row 1 holds a grid with the options panel
 * in column 0 and, in column 1, a Layout that contains the graph view. All three child views come
 * from the view locator and are skipped when the located object is not a Widget. Each draw resizes
 * the graph to the layout's size less a small margin, and the background theme class is applied to
 * the whole view.
 */
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK.Binding;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Masks;

namespace GarraRioViews
{
	internal sealed class MasksView : Grid
	{
		/// <summary>
		/// Set only when the graph view is located as a Widget; OnDrawn writes its size request.
		/// </summary>
		private readonly Widget? graphWidget;
		private readonly Layout layout;
		private const string Css = """

		.background {
		  background-color: {{OptionPanelBackgroundColor}};
		}
		.entry_normal_text {
		  color: {{MainWindowForegroundColor}}; ;
		}
		""";
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
		private readonly CompositeDisposable disposable = new CompositeDisposable();

		public MasksView(MasksViewModel vm)
		{
			Grid mainGrid = new Grid();

			Widget? MasksToolbarView = viewLocator.CreateView(vm.MasksToolBar) as Widget;
			if (MasksToolbarView != null)
			{
				disposable.Add(MasksToolbarView);
				Attach(MasksToolbarView, 0, 0, 1, 1);
			}

			Widget? MasksWindowOptionsPanelView = viewLocator.CreateView(vm.MasksWindowOptionsPanel) as Widget;
			if (MasksWindowOptionsPanelView != null)
			{
				disposable.Add(MasksWindowOptionsPanelView);
				mainGrid.Attach(MasksWindowOptionsPanelView, 0, 0, 1, 1);
			}

			// A Layout places its child without stretching it, so OnDrawn sets the graph's size
			// request from the layout's allocation.
			layout = new Layout(null, null);
			mainGrid.Attach(layout, 1, 0, 1, 1);

			Widget? MasksGraphView = viewLocator.CreateView(vm.MasksGraph) as Widget;
			if (MasksGraphView != null)
			{
				graphWidget = MasksGraphView;
				disposable.Add(graphWidget);
				layout.Add(graphWidget);
			}


			Attach(mainGrid, 0, 1, 1, 1);
			VariableSubstitutionEngine mapper = new VariableSubstitutionEngine();
			mapper.Define("disabled",
				new List<VariableMapping>()
				{
				new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
				new VariableMapping(null, "disabled")
				});
			ThemeCssProvider themeProvider = new ThemeCssProvider(Css, mapper);

			disposable.Add(themeProvider);
			// Only the background class is applied to this grid.
			themeProvider.ThemeWidget(this, ["background"]);

			ShowAll();

			// Called last, after every child view has been built and shown.
			vm.Invalidate();
		}

		protected override bool OnDrawn(Cairo.Context cr)
		{
			// The graph is sized to the layout minus 6 horizontally and 3 vertically; for a
			// 400x300 layout it requests 394x297. Before the layout has its space (a first draw at
			// 1x0) the request stays 0 instead of an invalid -5x-3.
			int width = System.Math.Max(0, this.layout!.AllocatedWidth - 6);
			int height = System.Math.Max(0, this.layout.AllocatedHeight - 3);
			this.graphWidget!.HeightRequest = height;
			this.graphWidget.WidthRequest = width;
			return base.OnDrawn(cr);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				disposable?.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
