/*
 * Builds the viewports options panel. The resolved IViewLocator turns each sub view model on
 * ViewportsOptionsPanelViewModel into a widget, and the widgets are stacked one per row in a
 * three-column homogeneous grid, which goes inside a ThemedSlider set as the panel content.
 * BindViewModel then localizes the title and ties five visibility flags to setters that show or
 * hide rows. Layout must run before binding, because the setters use the widget fields that
 * BuildLayout fills. All created views and subscriptions are disposed with the panel.
 */
using Velbebex.ViewModels.OptionsPanel;
using Gtk;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews {
	internal sealed class ViewportsOptionsPanelView : OptionsPanelViewBase<ViewportsOptionsPanelViewModel> {
		readonly ViewportsOptionsPanelViewModel viewModel;
		/// <summary>
		/// Only rows whose visibility changes after layout are kept as fields; the other views stay
		/// locals in BuildLayout.
		/// </summary>
		Widget xAxisToggleView;
		Widget viewportSquareView;
		Widget serialDecodingToggleView;
		Widget deepMeasureToggleView;
		Widget digitalToggleView;
		Widget maskToggleView;
		readonly CompositeDisposable disposables = new CompositeDisposable();
		/// <summary>
		/// Resolved once per panel from the default IoC container; each view is made from a sub
		/// view model's runtime type.
		/// </summary>
		readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
		public ViewportsOptionsPanelView (ViewportsOptionsPanelViewModel vm) : base(vm, false) {
			viewModel = vm;
			this.BuildLayout();
			this.BindViewModel();
			viewModel.Invalidate();
		}
		void BuildLayout () {
			var slider = new ThemedSlider(true, false, false, null, null) {
				 Halign = Gtk.Align.Fill,
				 Valign = Gtk.Align.Fill,
				 Hexpand = false,
				 Vexpand = true,
				 MarginBottom = 10,
				 MarginRight = 1
			};
			disposables.Add(slider);
			var grid = new Gtk.Grid() {
				 MarginTop = 10,
				 MarginLeft = 9,
				 MarginRight = 1,
				 Valign = Gtk.Align.Start,
				 Halign = Gtk.Align.Fill,
				 Hexpand = false,
				 Vexpand = true,
				 ColumnHomogeneous = true,
			};
			// The view model is passed as the single argument; a result that is not a Widget
			// becomes null through the as cast.
			var addViewportView = viewLocator.CreateView(viewModel.AddViewportViewModel.GetType(), new object[] { viewModel.AddViewportViewModel }) as Widget;
			var layoutViewsView = viewLocator.CreateView(viewModel.LayoutViewsViewModel.GetType(), new object[] { viewModel.LayoutViewsViewModel }) as Widget;
			var manageGraphView = viewLocator.CreateView(viewModel.ManageGraphViewModel.GetType(), new object[] { viewModel.ManageGraphViewModel }) as Widget;
			var viewportNameView = viewLocator.CreateView(viewModel.ViewportNameViewModel.GetType(), new object[] { viewModel.ViewportNameViewModel }) as Widget;
			xAxisToggleView = viewLocator.CreateView(viewModel.XAxisToggleViewModel.GetType(), new object[] { viewModel.XAxisToggleViewModel }) as Widget;
			viewportSquareView = viewLocator.CreateView(viewModel.ViewportSquareViewModel.GetType(), new object[] { viewModel.ViewportSquareViewModel }) as Widget;
			var viewportChannelToggleView = viewLocator.CreateView(viewModel.ViewportChannelToggleViewModel.GetType(), new object[] { viewModel.ViewportChannelToggleViewModel }) as Widget;
			serialDecodingToggleView = viewLocator.CreateView(viewModel.SerialDecodingToggleViewModel.GetType(), new object[] { viewModel.SerialDecodingToggleViewModel }) as Widget;
			deepMeasureToggleView = viewLocator.CreateView(viewModel.DeepMeasureToggleViewModel.GetType(), new object[] { viewModel.DeepMeasureToggleViewModel }) as Widget;
			digitalToggleView = viewLocator.CreateView(viewModel.DigitalToggleViewModel.GetType(), new object[] { viewModel.DigitalToggleViewModel }) as Widget;
			maskToggleView = viewLocator.CreateView(viewModel.MaskToggleViewModel.GetType(), new object[] { viewModel.MaskToggleViewModel }) as Widget;
			var axisLayoutView = viewLocator.CreateView(viewModel.AxisLayoutViewModel.GetType(), new object[] { viewModel.AxisLayoutViewModel }) as Widget;
			// All twelve views, including those held only as locals, are disposed with the panel.
			this.disposables.Add(viewportNameView);
			this.disposables.Add(addViewportView);
			this.disposables.Add(layoutViewsView);
			this.disposables.Add(manageGraphView);
			this.disposables.Add(xAxisToggleView);
			this.disposables.Add(viewportSquareView);
			this.disposables.Add(viewportChannelToggleView);
			this.disposables.Add(serialDecodingToggleView);
			this.disposables.Add(deepMeasureToggleView);
			this.disposables.Add(digitalToggleView);
			this.disposables.Add(maskToggleView);
			this.disposables.Add(axisLayoutView);
			// Arguments are column, row, width, height: each view spans all three homogeneous
			// columns on its own row, rows 0 to 11.
			grid.Attach(addViewportView, 0, 0, 3, 1);
			grid.Attach(layoutViewsView, 0, 1, 3, 1);
			grid.Attach(manageGraphView, 0, 2, 3, 1);
			// The name row spans columns 0 and 1 only, so it takes two thirds of the width and
			// column 2 of row 3 stays empty.
			grid.Attach(viewportNameView, 0, 3, 2, 1);
			grid.Attach(xAxisToggleView, 0, 4, 3, 1);
			grid.Attach(viewportChannelToggleView, 0, 5, 3, 1);
			grid.Attach(serialDecodingToggleView, 0, 6, 3, 1);
			grid.Attach(deepMeasureToggleView, 0, 7, 3, 1);
			grid.Attach(digitalToggleView, 0, 8, 3, 1);
			// Row 9 sits apart from the X axis row at 4, yet SetXAxisToggleVisible shows and hides
			// it with that row.
			grid.Attach(viewportSquareView, 0, 9, 3, 1);
			grid.Attach(maskToggleView, 0, 10, 3, 1);
			grid.Attach(axisLayoutView, 0, 11, 3, 1);
			// The grid has no scrolling of its own, so it is added inside a viewport.
			slider.AddWithViewport(grid);
			base.SetContent(slider);
		}
		void BindViewModel () {
			// The title follows the "Viewports.Title" resource; the binding's disposable is kept
			// until Dispose.
			this.disposables.Add(this.Localize(() => this.Title, "Viewports.Title"));
			// Each binding keeps the visibility of a row in step with a flag on the view model (a
			// hidden row is also kept out of the panel's ShowAll). The subscription is kept until
			// disposal.
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.XAxisToggleIsVisible, this.SetXAxisToggleVisible));
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.DecoderToggleIsVisible, this.SetDecoderToggleVisible));
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.DeepMeasureToggleIsVisible, this.SetDeepMeasureToggleVisible));
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.DigitalToggleIsVisible, this.SetDigitalToggleVisible));
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.MaskToggleIsVisible, this.SetMaskToggleVisible));
		}
		/// <summary>
		/// One flag drives two rows, the X axis toggle and the viewport square, with Visible and
		/// NoShowAll always set opposite.
		/// </summary>
		void SetXAxisToggleVisible (bool visible) {
			this.xAxisToggleView.Visible = visible;
			this.xAxisToggleView.NoShowAll = !visible;
			this.viewportSquareView.Visible = visible;
			this.viewportSquareView.NoShowAll = !visible;
		}
		void SetDecoderToggleVisible (bool visible) {
			this.serialDecodingToggleView.Visible = visible;
			this.serialDecodingToggleView.NoShowAll = !visible;
		}
		void SetDeepMeasureToggleVisible (bool visible) {
			this.deepMeasureToggleView.Visible = visible;
			this.deepMeasureToggleView.NoShowAll = !visible;
		}
		void SetDigitalToggleVisible (bool visible) {
			this.digitalToggleView.Visible = visible;
			this.digitalToggleView.NoShowAll = !visible;
		}
		void SetMaskToggleVisible (bool visible) {
			this.maskToggleView.Visible = visible;
			this.maskToggleView.NoShowAll = !visible;
		}
		/// <summary>
		/// The views and flag subscriptions are released before the base panel is torn down.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (disposing) {
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
