/*
 * Builds a vertical panel holding one labelled plus/minus value box that edits the lower boundary
 * of the supplied view model. The constructor stores the view model and builds the widgets through
 * Initialise. It then calls Invalidate on the view model so the newly bound widgets pick up its
 * current state. Every widget and binding created goes into one CompositeDisposable, which Dispose
 * releases when disposing is true.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Rulers.Phase;
using Velbebex.ViewModels.Rulers.Phase.Custom;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.ReferenceWaveforms;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;

namespace GarraRio.GTK.Rulers.Phase.Custom
{
	public class PhaseRulersLowerOptionView : VBox
	{
		private readonly PhaseRulersLowerOptionViewModel viewModel;
		/// <summary>
		/// Owns the value box and the caption localization subscription, which are released
		/// together in Dispose.
		/// </summary>
		private readonly CompositeDisposable disposables;

		#region User Interface widgets

		private LabelledPlusMinusValueBox<PhaseRulersLowerOptionViewModel> lpmvbLowerBoundary;

		#endregion

		#region Constructor

		public PhaseRulersLowerOptionView(PhaseRulersLowerOptionViewModel viewModel)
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
			// The order matters here: ConfigureDataBindings reaches through lpmvbLowerBoundary, so
			// the box must already exist when it runs.
			InitialiseSelf();
			InitialiseLowerBoundaryEditBox();
			ConfigureDataBindings();
		}

		private void ConfigureDataBindings()
		{
			disposables.Add(lpmvbLowerBoundary.CaptionLabel.Localize("Rulers.Lower", false));
		}

		private void InitialiseLowerBoundaryEditBox()
		{
			// Previous is the decrement and Next the increment, as in the upper boundary view.
			lpmvbLowerBoundary = new LabelledPlusMinusValueBox<PhaseRulersLowerOptionViewModel>(

			homogeneous: false, spacing: 0,
			calculatorValueSourceViewModel: this.viewModel,
			calculatorValueExpression: vm => vm.BoundaryValue,
			calculatorRangeExpression: vm => vm.Range,
			valueDecrementCommand: this.viewModel.Previous,
			valueIncrementCommand: this.viewModel.Next);

			disposables.Add(lpmvbLowerBoundary);
			lpmvbLowerBoundary.CaptionLabel.MarginBottom = 5;
			lpmvbLowerBoundary.MarginTop = 10;
			// The width is a base of 190 multiplied by a shared scaling factor, then truncated to
			// int. With a factor of 1.5, for example, the group would request 285.
			lpmvbLowerBoundary.PlusMinusGroup.WidthRequest = (int)(190f * UpDownGroupDimensions.DoubleWidthScaling);
			Add(lpmvbLowerBoundary);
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
