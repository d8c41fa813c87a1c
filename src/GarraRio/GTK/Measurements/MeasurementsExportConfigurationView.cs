/*
 * Builds a grid of measurement export settings. The view locator turns each child view model of
 * the export configuration view model into a widget and attaches it on its own row. A localized
 * heading separates the logging switch and file path from the logging limits, and an empty
 * full-width box closes the grid as a divider. Every widget and the CSS provider created here go
 * into one CompositeDisposable, which Dispose releases before the base grid.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Measurements;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Measurements
{
	public class MeasurementsExportConfigurationView : Grid
	{
		private readonly MeasurementsExportConfigurationViewModel _viewModel;
		private readonly IViewLocator                             _viewLocator;

		private ThemedCssProvider                                 _themedCssProvider;

		private readonly CompositeDisposable                      _disposables = new CompositeDisposable();

		public MeasurementsExportConfigurationView(MeasurementsExportConfigurationViewModel viewModel, IViewLocator viewLocator)
		{
			_viewModel = viewModel;
			_viewLocator = viewLocator;

			Initialise();
		}

		private void Initialise()
		{
			// The provider must exist before InitialiseGid runs, because AddSectionHeading themes
			// its label with it.
			_themedCssProvider = new ThemedCssProvider();

			_disposables.Add(_themedCssProvider);

			InitialiseGid();
		}

		void InitialiseGid()
		{
			MarginTop = 10;
			MarginLeft = 10;
			MarginRight = 2;
			MarginBottom = 10;

			// Rows are fixed: 0 and 1 hold the LoggingEnabled and LoggingFilePath views, row 2 the
			// heading, rows 3 and 4 the limits and row 5 the divider, and the last argument is the
			// column span.
			AddUserControl(_viewModel.LoggingEnabledViewModel, this, 0, 2);
			AddUserControl(_viewModel.LoggingFilePathViewModel, this, 1, 3);

			AddSectionHeading(this, 2);

			AddUserControl(_viewModel.LoggingTimeLimitViewModel, this, 3, 3);
			AddUserControl(_viewModel.LoggingCaptureLimitViewModel, this, 4, 3);

			AddSectionBreak(this, 5, 3);
		}

		private void AddSectionHeading(Grid grid, int row)
		{
			var measurementLoggingLimitsLabel = new Label
			{
				Halign = Align.Start,
				MarginBottom = 5
			};

			// The localization binding is kept in _disposables as well, so the label stops
			// tracking its resource key when the view is disposed.
			_disposables.Add(measurementLoggingLimitsLabel.Localize(() => measurementLoggingLimitsLabel.Text, "Measurements.LoggingLimits"));

			_themedCssProvider.ThemeWidget(measurementLoggingLimitsLabel);

			_disposables.Add(measurementLoggingLimitsLabel);

			grid.Attach(measurementLoggingLimitsLabel, 0, row, 3, 1);
		}

		private void AddSectionBreak(Grid grid, int row, int columns, int topMargin = 0)
		{
			var sectionDivider = new Box(Orientation.Horizontal, 0)
									{
										Hexpand = true, 
										Halign = Align.Fill
									};

			if (topMargin > 0)
			{
				sectionDivider.MarginTop = topMargin;
			}

			grid.Attach(sectionDivider, 0, row, columns, 1);

			_disposables.Add(sectionDivider);
		}

		/// <summary>
		/// The locator picks the view from the view model's runtime type. A result that is not a
		/// Widget is skipped, which leaves its row empty; an attached view is disposed with this
		/// grid.
		/// </summary>
		private void AddUserControl(ViewModelBase viewModel, Grid grid, int row, int columns)
		{
			var view = _viewLocator.CreateView(viewModel.GetType(), viewModel) as Widget;

			if (view == null)
			{
				return;
			}

			grid.Attach(view, 0, row, columns, 1);

			_disposables.Add(view);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
