/*
 * Builds a vertical panel with a caption label and a horizontal multi-state list row, from which
 * the user picks the current boundary mode among the view model's BoundaryModes. Both widgets sit
 * in an inner container indented 10 from the left. Once the widgets exist, bindings localize the
 * caption and tie the panel's Sensitive to the view model's IsEnabled, and then a themed font size
 * is applied to the caption. Invalidate is called last so the bindings receive the view model's
 * current values.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Rulers.Phase;
using GarraRio.GTK.Api;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions;

namespace GarraRio.GTK.Rulers.Phase
{
	public class PhaseRulersBoundaryModeOptionView : VBox
	{
		private readonly PhaseRulersBoundaryModeOptionViewModel viewModel;
		private readonly CompositeDisposable disposables;

		#region User Interface widgets

		private Label lblBoundaries;
		/// <summary>
		/// This inner container holds both the caption and the dropdown, so the margins set on it
		/// shift the two together.
		/// </summary>
		private VBox boundaryModeContainer;

		#endregion

		#region Constructor

		public PhaseRulersBoundaryModeOptionView(PhaseRulersBoundaryModeOptionViewModel viewModel)
		{
			this.viewModel = viewModel;
			disposables = new CompositeDisposable();
			Initialise();
			viewModel.Invalidate();
		}

		#endregion

		#region Private methods

		private void Initialise()
		{
			InitialiseSelf();
			InitialiseLabels();
			// ConfigureDataBindings and ConfigureWidgetAppearance both use lblBoundaries, so
			// InitialiseLabels must run before either of them.
			ConfigureDataBindings();
			ConfigureWidgetAppearance();
		}

		private void InitialiseLabels()
		{
			boundaryModeContainer = new VBox
			{
				MarginTop = 10,
				Halign = Align.Fill,
				Name = "_boundaryModeContainer",
				MarginLeft = 10
			};
			disposables.Add(boundaryModeContainer);

			lblBoundaries = new Label { Halign = Align.Start };
			disposables.Add(lblBoundaries);
			boundaryModeContainer.Add(lblBoundaries);

			// The row reads its selected entry from CurrentBoundaryMode and its choices from
			// BoundaryModes, and shows each choice through the "{0}" format.
			var boundaryModeDropdown = new MultiStateListRow<PhaseRulersBoundaryModeOptionViewModel>(
				viewModel,
				vm => vm.CurrentBoundaryMode,
				vm => vm.BoundaryModes,
				"{0}", null,
				MultiStateListOrientation.Horizontal, null,
				true, 3, -1, 20, true, true, 0) { Halign = Align.Start, Hexpand = false, Valign = Align.Center, MarginTop = 5, RowHeight = 22, WidthRequest=190};
			disposables.Add(boundaryModeDropdown);
			boundaryModeContainer.Add(boundaryModeDropdown);
			Add(boundaryModeContainer);
		}

		private void ConfigureWidgetAppearance()
		{
			//use themed style for label
			var themedCssProvider = new ThemedCssProvider();
			disposables.Add(themedCssProvider);
			themedCssProvider.ThemeWidget(lblBoundaries, "velbebex_medium_font_size", false);
		}

		private void InitialiseSelf()
		{
			Homogeneous = false;
			Valign = Align.Start;
		}

		private void ConfigureDataBindings()
		{
			disposables.Add(lblBoundaries.Localize(TextResources.Captions.Rulers.Boundaries, true));
			// Ties this panel's Sensitive to IsEnabled. GTK makes the children of an insensitive
			// container insensitive too, so the caption and dropdown follow it.
			disposables.Add(
				this.AttachPropertyUp(viewModel, Expr(() => Sensitive), vm => vm.IsEnabled));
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
