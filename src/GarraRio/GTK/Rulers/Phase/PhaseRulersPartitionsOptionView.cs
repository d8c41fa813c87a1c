/*
 * Builds a vertical panel with one labelled plus/minus value box for the number of partitions,
 * bound to PartitionsValue and Range on the view model. The Previous and Next commands handle the
 * minus and plus steps. Once the box exists, its caption is localized and the panel's Sensitive is
 * tied to IsEnabled. Invalidate then pushes the view model's current state into those bindings,
 * and everything created goes into one CompositeDisposable released in Dispose.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Rulers.Phase;
using GarraRio.GTK.Api;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.ReferenceWaveforms;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions;

namespace GarraRio.GTK.Rulers.Phase
{
	public class PhaseRulersPartitionsOptionView : VBox
	{
		private readonly PhaseRulersPartitionsOptionViewModel viewModel;
		private readonly CompositeDisposable disposables;

		#region User Interface widgets

		private LabelledPlusMinusValueBox<PhaseRulersPartitionsOptionViewModel> lpmvbPartitions;

		#endregion

		#region Constructor

		public PhaseRulersPartitionsOptionView(PhaseRulersPartitionsOptionViewModel viewModel)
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
			InitialisePartitionsEditBox();
			// Must run after InitialisePartitionsEditBox, since it reaches into
			// lpmvbPartitions.CaptionLabel.
			ConfigureDataBindings();
		}

		private void InitialisePartitionsEditBox()
		{
			// Previous is the decrement and Next the increment, as in the upper boundary view.
			lpmvbPartitions = new LabelledPlusMinusValueBox<PhaseRulersPartitionsOptionViewModel>(

			homogeneous: false, spacing: 0,
			calculatorValueSourceViewModel: this.viewModel,
			calculatorValueExpression: vm => vm.PartitionsValue,
			calculatorRangeExpression: vm => vm.Range,
			valueDecrementCommand: this.viewModel.Previous,
			valueIncrementCommand: this.viewModel.Next);

			disposables.Add(lpmvbPartitions);
			lpmvbPartitions.CaptionLabel.MarginBottom = 5;
			lpmvbPartitions.MarginTop=10;
			lpmvbPartitions.MarginLeft = 10;
			// Uses the same scaled width as the lower boundary box: 190 times the shared scaling
			// factor, truncated to int.
			lpmvbPartitions.PlusMinusGroup.WidthRequest = (int)(190f * UpDownGroupDimensions.DoubleWidthScaling);
			Add(lpmvbPartitions);
		}
		private void InitialiseSelf()
		{
			Homogeneous = false;
			Valign = Align.Start;
		}
		private void ConfigureDataBindings()
		{
			disposables.Add(lpmvbPartitions.CaptionLabel.Localize(TextResources.Captions.Rulers.Partitions, true));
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
