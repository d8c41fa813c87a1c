using System.Collections.Specialized;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;
using Gtk;

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

/// <summary>
/// Logic trigger sources view.
/// </summary>
public class LogicTriggerSourcesView : Grid
{
	/// <summary>
	/// Add channel button.
	/// </summary>
	private FixedButton _addChannelButton;

	/// <summary>
	/// Remove channel button.
	/// </summary>
	private FixedButton _removeChannelButton;

	/// <summary>
	/// Popup grid.
	/// </summary>
	private Grid _popupGrid;

	/// <summary>
	/// Popover.
	/// </summary>
	private ThemedPopover _popover;

	/// <summary>
	/// View locator.
	/// </summary>
	private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

	/// <summary>
	/// View model.
	/// </summary>
	private readonly LogicTriggerSourcesViewModel _vm;

	/// <summary>
	/// View lifecycle.
	/// </summary>
	private readonly CompositeDisposable _viewLifecycle = [];

	/// <summary>
	/// Child lifecycle.
	/// </summary>
	private readonly CompositeDisposable _childLifecycle = [];

	#region Constructor

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="vm">View model.</param>
	public LogicTriggerSourcesView(LogicTriggerSourcesViewModel vm)
	{
		// Add and remove buttons. Add opens a popover that holds one toggle per source item, four
		// per row.
		_vm = vm;
		CreateViews();
		BindViewModel();
		_vm.Invalidate();
	}

	#endregion

	#region Private

	/// <summary>
	/// Creates widgets on user interface.
	/// </summary>
	private void CreateViews()
	{
		Valign = Align.Start;
		Vexpand = false;
		Halign = Align.Fill;
		Hexpand = true;
		Grid grid = new()
		{
			ColumnHomogeneous = true,
			Valign = Align.Start,
			Vexpand = false,
			Halign = Align.Fill,
			Hexpand = true
		};
		_addChannelButton = new FixedButton(keepWidth: true, keepHeight: true)
		{
			HeightRequest = 22,
			Valign = Align.Center,
			Halign = Align.Fill,
			Hexpand = true,
			MarginRight = 3
		};
		_addChannelButton.ButtonReleaseEvent += OnAddButtonReleaseEvent;
		_viewLifecycle.Add(_addChannelButton);
		// The handler is detached when the lifecycle is disposed, so the button does not keep this
		// view alive after disposal.
		_viewLifecycle.Add(Disposable.Create(() => _addChannelButton.ButtonReleaseEvent -= OnAddButtonReleaseEvent));
		_removeChannelButton = new FixedButton(keepWidth: true, keepHeight: true)
		{
			HeightRequest = 22,
			Valign = Align.Center,
			Halign = Align.Fill,
			Hexpand = true,
			MarginLeft = 3
		};
		_viewLifecycle.Add(_removeChannelButton);
		grid.Attach(_addChannelButton, 0, 0, 1, 1);
		grid.Attach(_removeChannelButton, 1, 0, 1, 1);
		Add(grid);
		// Must run before PopulateChildren, because the popup grid that receives the children is
		// created here.
		StyleWidget();
		PopulateChildren();
		// ShowAll makes the buttons visible. The popover stays hidden until the add button is
		// released.
		ShowAll();
	}

	/// <summary>
	/// Style widgets.
	/// </summary>
	private void StyleWidget()
	{
		_popupGrid = new Grid
		{
			Halign = Align.Fill,
			Hexpand = true,
			Valign = Align.Start,
			Vexpand = false,
			ColumnHomogeneous = true,
			RowHomogeneous = true,
			Margin = 2
		};
		// The popover is anchored to the add button and opens below it.
		_popover = new ThemedPopover(_addChannelButton)
		{
			Position = PositionType.Bottom,
			Child = _popupGrid
		};
		_viewLifecycle.Add(_popover);
	}

	/// <summary>
	/// Populates views with child item views.
	/// </summary>
	private void PopulateChildren()
	{
		int index = 0;
		foreach (LogicTriggerSourceItemViewModel sourceItem in _vm.SourceItems)
		{
			// An item with no registered view is skipped without using up a grid cell.
			Widget? child = _viewLocator.CreateView(sourceItem.GetType(), sourceItem) as Widget;
			if (child is null)
			{
				continue;
			}
			// Places items four to a row. For example, index 5 goes to column 1 of row 1.
			_popupGrid.Attach(child, index % 4, index / 4, 1, 1);
			// Child views are kept apart from the view lifecycle so they can be released on every
			// rebuild without touching the buttons.
			_childLifecycle.Add(child);
			index++;
		}
	}

	/// <summary>
	/// Binds view-model to the view.
	/// </summary>
	private void BindViewModel()
	{
		_vm.SourceItems.CollectionChanged += OnSourceItemsCollectionChanged;
		_viewLifecycle.Add(Disposable.Create(() => _vm.SourceItems.CollectionChanged -= OnSourceItemsCollectionChanged));
		// Each click on the remove button is forwarded to the view model's Remove.
		_viewLifecycle.Add(_removeChannelButton.AttachObserver(_vm.Remove));
		_viewLifecycle.Add(_vm.AttachMethodUp(
			() => _vm.IsAvailable,
			SetSensitive
		));
		_viewLifecycle.Add(_addChannelButton.Localize("Triggers.LogicTriggerAddSource"));
		_viewLifecycle.Add(_removeChannelButton.Localize("Triggers.LogicTriggerRemoveSource"));
	}

	/// <summary>
	/// Event handling method for button release event on add button.
	/// </summary>
	/// <param name="o">Sender.</param>
	/// <param name="args">Event data.</param>
	private void OnAddButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
	{
		_popover.ShowAll();
	}

	/// <summary>
	/// Callback to refresh child items when collection changes.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="args">Event data.</param>
	private void OnSourceItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
	{
		// Any change to the collection rebuilds the whole popup, whatever the action was.
		while (_popupGrid.Children.Length > 0)
		{
			_popupGrid.Remove(_popupGrid.Children[0]);
		}
		// Clear disposes the old child views, and the collection stays usable for the rebuild.
		_childLifecycle.Clear();
		PopulateChildren();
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
			// Child views are disposed separately because they are not in the view lifecycle.
			_childLifecycle.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Sets sensitive state on the primary widget.
	/// </summary>
	/// <param name="isAvailable">Is available.</param>
	private void SetSensitive(bool isAvailable)
	{
		Sensitive = isAvailable;
	}

	#endregion
}
