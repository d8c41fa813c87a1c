/*
 * Builds a two-row grid for choosing a persistence preset: a localized heading with a context-help
 * button on top, and below it a multi-state selector bound to the view model's current preset and
 * its list of choices. The constructor runs BuildView, then BindWidgets, then the view model's
 * Invalidate. That order matters because BindWidgets localizes the label that BuildView creates.
 * The help button, selector, localization binding and CSS provider are all gathered in one
 * CompositeDisposable, which is released when the widget is disposed.
 */
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Persistence;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Persistence
{
	public class PersistencePresetView : Grid
	{
		private readonly PersistencePresetViewModel viewModel;
		private Label typeLabel;
		private readonly CompositeDisposable compositeDisposable = new CompositeDisposable ();


		public PersistencePresetView (PersistencePresetViewModel vm)
		{
			this.viewModel = vm;
			this.BuildView ();
			this.BindWidgets ();
			this.viewModel.Invalidate ();
		}


		private void BindWidgets ()
		{
			this.compositeDisposable.Add (this.typeLabel.Localize ("Persistence.PresetOptions.Label"));
		}


		private void BuildView ()
		{
			this.Halign = Align.Fill;
			this.Hexpand = true;
			this.ColumnHomogeneous = true;

			this.Halign = Align.Fill;
			this.Valign = Align.Start;

			this.typeLabel = new Label
			{
				Valign = Align.Start,
				Halign = Align.Start,
				HeightRequest = 15,
			};

			ContextHelpButton contextHelp = new ContextHelpButton ("ContextHelp.PersistencePresetInfo", "IconsImages.General_InfoButton_alpha_40x40");
			this.compositeDisposable.Add (contextHelp);

			HBox box = new HBox ();
			box.PackStart (this.typeLabel, false, false, 0);
			box.PackStart (contextHelp, false, false, 8);

			// The selector reads the current preset and the choices through the two lambdas, and
			// receives a resource key pattern whose {0} slot is left for it to fill.
			MultiStateListRow<PersistencePresetViewModel> typeSelectorWidget = new MultiStateListRow<PersistencePresetViewModel> (
				this.viewModel,
				vm => vm.CurrentPreset,
				vm => vm.Choices,
				"Persistence.PresetOptions.{0}");
			typeSelectorWidget.Halign = Align.Fill;
			typeSelectorWidget.Hexpand = true;
			typeSelectorWidget.MarginTop = 5;
			this.compositeDisposable.Add (typeSelectorWidget);

			// The heading row and the selector both span three columns starting at column 0, so
			// with homogeneous columns each one takes the full width of the grid.
			this.Attach (box, 0, 0, 3, 1);
			this.Attach (typeSelectorWidget, 0, 1, 3, 1);

			ThemedCssProvider themedCssProvider = new ThemedCssProvider ();
			this.compositeDisposable.Add (themedCssProvider);
			themedCssProvider.ThemeWidget (this.typeLabel);
		}


		protected override void Dispose (bool disposing)
		{
			if (disposing)
				this.compositeDisposable.Dispose ();

			base.Dispose (disposing);
		}
	}
}
