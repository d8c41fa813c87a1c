using System.Reactive.Disposables;
using GarraRio.GTK.Controls.MultiState;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;
using Gtk;
// ReSharper disable PossibleNullReferenceException

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

/// <summary>
/// Multi-state logic trigger included sources.
/// </summary>
public class LogicTriggerIncludedSourcesView : Grid
{
	/// <summary>
	/// Included sources label.
	/// </summary>
	private Label _includedSourcesLabel;

	/// <summary>
	/// Multi-state trigger included source list row.
	/// </summary>
	private MultiStateListRow<LogicTriggerIncludedSourcesViewModel> _multiStateTriggerRow;

	/// <summary>
	/// Overall view model.
	/// </summary>
	private readonly LogicTriggerIncludedSourcesViewModel _vm;

	/// <summary>
	/// Overall view lifecycle does not need to be publicly disposable.
	/// </summary>
	private readonly CompositeDisposable _viewLifecycle = [];

	#region Constructor

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="vm">View model.</param>
	public LogicTriggerIncludedSourcesView(LogicTriggerIncludedSourcesViewModel vm)
	{
		// Shows a heading and a horizontal multi-state row of source names, four per row.
		_vm = vm;
		CreateView();
		BindViewModel();
		_vm.Invalidate();
	}

	#endregion

	#region Private

	/// <summary>
	/// Creates widgets in user interface.
	/// </summary>
	private void CreateView()
	{
		// Top margin separates this panel from the one above it.
		MarginTop = 15;
		_includedSourcesLabel = new Label
		{
			Valign = Align.Start,
			Halign = Align.Start,
			Hexpand = true,
			MarginBottom = 5
		};
		Attach(_includedSourcesLabel, 0, 0, 1, 1);
		// Binds the selected SourceName against the choices in SourceNameCollection. The null
		// format leaves the names untranslated.
		_multiStateTriggerRow =
			new MultiStateListRow<LogicTriggerIncludedSourcesViewModel>(_vm,
				vm => vm.SourceName, vm => vm.SourceNameCollection, null, null,
				MultiStateListOrientation.Horizontal, null, true, 4, -1, -1, true, true, 0)
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Start,
				RowHeight = 22,
				MarginBottom = 6
			};
		// The row is disposed with this view so its bindings to the view model are released.
		_viewLifecycle.Add(_multiStateTriggerRow);
		Attach(_multiStateTriggerRow, 0, 1, 1, 1);
		StyleWidget();
	}

	/// <summary>
	/// Styles view.
	/// </summary>
	private void StyleWidget()
	{
		ThemedCssProvider cssProvider = new();
		_viewLifecycle.Add(cssProvider);
		// The provider is added to the lifecycle before theming, so it is disposed even if theming
		// fails.
		cssProvider.ThemeWidget(_includedSourcesLabel);
	}

	/// <summary>
	/// Binds the view model to the view.
	/// </summary>
	private void BindViewModel()
	{
		_viewLifecycle.Add(_includedSourcesLabel.Localize("Triggers.TriggerSource"));
		// Availability drives Sensitive through SetSensitive for the whole panel.
		_viewLifecycle.Add(_vm.AttachMethodUp(
			() => _vm.IsAvailable,
			SetSensitive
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

	/// <summary>
	/// Set sensitive.
	/// </summary>
	/// <param name="isAvailable">Available.</param>
	private void SetSensitive(bool isAvailable)
	{
		Sensitive = isAvailable;
	}

	#endregion
}
