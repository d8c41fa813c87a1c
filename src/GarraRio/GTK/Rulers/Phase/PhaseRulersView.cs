/*
 * Assembles the full phase rulers settings panel by stacking five child views from top to bottom:
 * enabled switch, boundary mode, custom boundaries, partitions and wrap. The IoC-resolved view
 * locator creates each child from the child view model's runtime type and instance. A child is
 * added and tracked for disposal only when the locator returns a Widget; otherwise that section is
 * skipped and the others still appear. Invalidate runs once the tree is built, and Dispose
 * releases every tracked child.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Rulers.Base;
using Velbebex.ViewModels.Rulers.Phase;

namespace GarraRio.GTK.Rulers.Phase
{
	public class PhaseRulersView : VBox
	{
		private readonly PhaseRulersViewModel viewModel;
		private readonly IViewLocator viewLocator;
		private readonly CompositeDisposable disposables;

		#region Constructor

		public PhaseRulersView(PhaseRulersViewModel viewModel)
		{
			this.viewModel = viewModel;
			viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
			disposables = new CompositeDisposable();

			Initialise();

			viewModel.Invalidate();
		}

		#endregion

		#region Private methods

		private void Initialise()
		{
			// The call order fixes the vertical order of the sections, since each Add appends
			// below the one before.
			InitialiseSelf();
			AddEnabledOption();
			AddBoundaryOption();
			AddCustomOption();
			AddPartitionsOption();
			AddWrapOption();
		}

		private void InitialiseSelf()
		{
			Homogeneous = false;
			Valign = Align.Start;
		}

		private void AddEnabledOption()
		{
			// The type pattern both checks and casts. A null or non-Widget result fails the
			// pattern and returns early, which leaves this section out.
			if (viewLocator.CreateView(viewModel.EnabledOptionViewModel.GetType(), viewModel.EnabledOptionViewModel) is not Widget phaseChannelOptionView) return;
			disposables.Add(phaseChannelOptionView);
			Add(phaseChannelOptionView);
		}

		private void AddBoundaryOption()
		{
			if (viewLocator.CreateView(viewModel.BoundaryModeOptionViewModel.GetType(), viewModel.BoundaryModeOptionViewModel) is not Widget phaseBoundaryOptionsView) return;
			disposables.Add(phaseBoundaryOptionsView);
			Add(phaseBoundaryOptionsView);
		}

		private void AddCustomOption()
		{
			if (viewLocator.CreateView(viewModel.CustomOptionsViewModel.GetType(), viewModel.CustomOptionsViewModel) is not Widget phaseCustomOptionsView) return;
			disposables.Add(phaseCustomOptionsView);
			Add(phaseCustomOptionsView);
		}

		private void AddPartitionsOption()
		{
			if (viewLocator.CreateView(viewModel.PartitionsOptionViewModel.GetType(), viewModel.PartitionsOptionViewModel) is not Widget phaseRulersPartitionsOptionView) return;
			disposables.Add(phaseRulersPartitionsOptionView);
			Add(phaseRulersPartitionsOptionView);
		}

		private void AddWrapOption()
		{
			if (viewLocator.CreateView(viewModel.WrapOptionViewModel.GetType(), viewModel.WrapOptionViewModel) is not Widget phaseRulersWrapOptionView) return;
			disposables.Add(phaseRulersWrapOptionView);
			Add(phaseRulersWrapOptionView);
		}

		/// <summary>
		/// Disposing releases each child view that was added, and base.Dispose runs whether or not
		/// disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				disposables.Dispose();

			base.Dispose(disposing);
		}
		#endregion
	}
}
