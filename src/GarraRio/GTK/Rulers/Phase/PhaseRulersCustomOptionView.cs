/*
 * Composes the custom-boundary section of the phase rulers settings from three child views: a
 * lower boundary editor, an upper boundary editor and a units view. The IoC-resolved view locator
 * creates each child from the matching child view model and casts it to its expected view type.
 * The boundary container is added first and the units view below it, and the panel's Sensitive
 * follows the view model's IsEnabled. Every child goes into one CompositeDisposable released in
 * Dispose, and Invalidate runs after construction.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Rulers.Phase;
using Velbebex.ViewModels.Rulers.Phase.Custom;
using GarraRio.GTK.Rulers.Phase.Custom;
using static Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions;

namespace GarraRio.GTK.Rulers.Phase
{
	public class PhaseRulersCustomOptionView : VBox
	{
		/// <summary>
		/// Resolved once from the default IoC container in the constructor and used there to create
		/// the three child views.
		/// </summary>
		private IViewLocator viewLocator;
		private readonly PhaseRulersCustomOptionsViewModel viewModel;
		private readonly CompositeDisposable disposables;

		#region User Interface widgets

		private VBox UpperLowerBoundaryContainer;
		private readonly Widget upperView;
		private readonly Widget lowerView;
		private readonly Widget unitsView;

		#endregion

		#region Constructor

		public PhaseRulersCustomOptionView(PhaseRulersCustomOptionsViewModel viewModel)
		{
			this.viewModel = viewModel;
			viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
			disposables = new CompositeDisposable();
			lowerView = viewLocator.CreateView(viewModel.LowerOptionViewModel) as PhaseRulersLowerOptionView;
			disposables.Add(lowerView);
			upperView = viewLocator.CreateView(viewModel.UpperOptionViewModel) as PhaseRulersUpperOptionView;
			disposables.Add(upperView);
			unitsView = viewLocator.CreateView(viewModel.UnitOptionViewModel) as PhaseRulersUnitsOptionView;
			disposables.Add(unitsView);

			// The child views are created before Initialise because InitialiseUpperLower and
			// DisplayUnits add these fields to the layout.
			Initialise();

			viewModel.Invalidate();
		}

		#endregion

		#region Private methods

		private void Initialise()
		{
			InitialiseSelf();
			InitialiseUpperLower();
			// Runs after InitialiseUpperLower, so in this VBox the units view sits below the
			// boundary editors.
			DisplayUnits();
			ConfigureDataBindings();
		}
		
		private void ConfigureDataBindings()
		{
			disposables.Add(
				this.AttachPropertyUp(viewModel, Expr(() => Sensitive), vm => vm.IsEnabled));
		}
		private void DisplayUnits()
		{
			Add(unitsView);
		}
		private void InitialiseUpperLower()
		{
			UpperLowerBoundaryContainer = new VBox(); // Lower above upper: side by side they are wider than the panel.
			disposables.Add(UpperLowerBoundaryContainer);
			UpperLowerBoundaryContainer.Halign = Align.Fill;
			UpperLowerBoundaryContainer.MarginLeft = 10;
			UpperLowerBoundaryContainer.MarginRight = 0;
			// Lower is added before upper, so the lower bound appears above it.
			UpperLowerBoundaryContainer.Add(lowerView);
			UpperLowerBoundaryContainer.Add(upperView);
			Add(UpperLowerBoundaryContainer);
		}
		private void InitialiseSelf()
		{
			Homogeneous = false;
			Valign = Align.Start;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				disposables.Dispose();

			base.Dispose(disposing);
		}
		#endregion
	}
}
