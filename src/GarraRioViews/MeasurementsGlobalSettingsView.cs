/*
 * Lays out the global measurement settings as a grid. The view locator turns the indicators view
 * model into a widget placed in row 0, and an empty full-width box in row 1 serves as a divider.
 * Created widgets and the CSS provider are collected in one CompositeDisposable and released on
 * Dispose.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Measurements;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;
using Velbebex.MVVM.ViewLocation;


namespace GarraRioViews
{
	internal sealed class MeasurementsGlobalSettingsView : Grid
	{
		private readonly MeasurementsGlobalSettingsViewModel viewModel;
		private readonly IViewLocator viewLocator;

		private ThemedCssProvider themedCssProvider;

		private readonly CompositeDisposable disposables = new CompositeDisposable();

		public MeasurementsGlobalSettingsView(MeasurementsGlobalSettingsViewModel viewModel, IViewLocator viewLocator)
		{
			this.viewModel = viewModel;
			this.viewLocator = viewLocator;

			Initialise();
		}

		private void Initialise()
		{
			themedCssProvider = new ThemedCssProvider();

			disposables.Add(themedCssProvider);

			InitialiseView();
		}

		void InitialiseView()
		{
			MarginTop = 10;
			MarginLeft = 10;
			MarginRight = 2;
			MarginBottom = 10;

			// All columns get equal width, shared by the two-column indicators view and the
			// three-column divider.
			ColumnHomogeneous = true;

			AddUserControl(viewModel.IndicatorsEnabledViewModel, this, 0, 2);

			AddSectionBreak(this, 1, 3);
		}

		/// <summary>
		/// If the located view is not a Widget, nothing is added and the row stays empty. Otherwise
		/// the view is attached across the given columns and disposed with this grid.
		/// </summary>
		private void AddUserControl(ViewModelBase viewModel, Grid grid, int row, int columns)
		{
			var view = viewLocator.CreateView(viewModel.GetType(), viewModel) as Widget;

			if (view == null)
			{
				return;
			}

			grid.Attach(view, 0, row, columns, 1);

			disposables.Add(view);
		}

		/// <summary>
		/// The divider is an empty horizontal box that fills a row. A positive topMargin adds space
		/// above it, while zero or less keeps the default.
		/// </summary>
		private void AddSectionBreak(Grid grid, int row, int columns, int topMargin = 0)
		{
			Box sectionDivider = new Box(Orientation.Horizontal, 0)
			{
				Hexpand = true,
				Halign = Align.Fill
			};

			if (topMargin > 0)
			{
				sectionDivider.MarginTop = topMargin;
			}

			grid.Attach(sectionDivider, 0, row, columns, 1);

			disposables.Add(sectionDivider);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
