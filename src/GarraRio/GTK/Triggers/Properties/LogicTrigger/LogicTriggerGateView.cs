using System.Linq.Expressions;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;
using Gtk;
// ReSharper disable PossibleNullReferenceException

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

/// <summary>
/// Multi-state button logic trigger gate.
/// </summary>
public class LogicTriggerGateView : Grid
{
	/// <summary>
	/// Trigger logic gate view model.
	/// </summary>
	private readonly TriggerLogicGateViewModel _vm;

	/// <summary>
	/// Object lifetime.
	/// </summary>
	private readonly CompositeDisposable _viewLifecycle;

	/// <summary>
	/// Logic type heading.
	/// </summary>
	private Label _logicTypeLabel;

	/// <summary>
	/// Multi-state logic type row.
	/// </summary>
	private MultiStateListRow<TriggerLogicGateViewModel> _logicTypeMultiStateListRow;

	#region Constructor

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="vm">View model.</param>
	public LogicTriggerGateView(TriggerLogicGateViewModel vm)
	{
		// Builds the logic type label and a horizontal multi-state row of gate choices, greyed out
		// when the view model is unavailable.
		_vm = vm;
		_viewLifecycle = [];
		CreateViews();
		StyleWidget();
		BindViewModel();
		// Called after binding so the current gate and availability show at once.
		_vm.Invalidate();
	}

	#endregion

	#region Private

	/// <summary>
	/// Create view.
	/// </summary>
	private void CreateViews()
	{
		_logicTypeLabel = new Label
		{
			Halign = Align.Start,
			HeightRequest = 15,
			MarginBottom = 5
		};
		// The "{0}" in the format is filled per choice to form the localisation key of each gate.
		// The 3 sets the number of choices per row.
		_logicTypeMultiStateListRow = new MultiStateListRow<TriggerLogicGateViewModel>(_vm,
			vm => vm.LogicOperation, vm => vm.LogicOperationChoices, "Triggers.Logic{0}", null,
			MultiStateListOrientation.Horizontal, null, true, 3, -1, -1, true, true, 0)
		{
			RowHeight = 22
		};
		// The row is disposed with this view, which also releases its bindings to the view model.
		_viewLifecycle.Add(_logicTypeMultiStateListRow);
		Attach(_logicTypeLabel, 0, 0, 1, 1);
		Attach(_logicTypeMultiStateListRow, 0, 1, 1, 1);
	}

	/// <summary>
	/// Style widgets.
	/// </summary>
	private void StyleWidget()
	{
		ThemedCssProvider cssProvider = new();
		cssProvider.ThemeWidget(_logicTypeLabel);
		_viewLifecycle.Add(cssProvider);
	}

	/// <summary>
	/// Bind view-model to view.
	/// </summary>
	private void BindViewModel()
	{
		_viewLifecycle.Add(_logicTypeLabel.Localize("Triggers.LogicType"));
		// This is a one-way binding from the view model's IsAvailable to Sensitive, so the whole
		// panel greys out together.
		_viewLifecycle.Add(this.AttachPropertyUp(
			_vm, () => this.Sensitive,
			() => _vm.IsAvailable
		));
	}

	/// <summary>
	/// Dispose override.
	/// </summary>
	/// <param name="disposing">Is disposing.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_viewLifecycle.Dispose();
		}
		base.Dispose(disposing);
	}

	#endregion
}
