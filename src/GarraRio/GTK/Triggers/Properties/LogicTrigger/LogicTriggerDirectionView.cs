using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;
using Gtk;
// ReSharper disable PossibleNullReferenceException

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

/// <summary>
/// Grid showing a heading above the direction choices, which are laid out three per row and rebuilt
/// when the view model's choice collection changes.
/// </summary>
public class LogicTriggerDirectionView : Grid
{
	/// <summary>
	/// View model reference.
	/// </summary>
	private readonly LogicTriggerDirectionViewModel _vm;

	/// <summary>
	/// View locator instance.
	/// </summary>
	private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

	/// <summary>
	/// Composite disposable object used to help manage object lifecycle including disposal of attached event handlers etc.
	/// </summary>
	private readonly CompositeDisposable _viewLifecycle;

	/// <summary>
	/// Direction heading label.
	/// </summary>
	private Label _directionHeading;

	/// <summary>
	/// Choices grid.
	/// </summary>
	private Grid _choicesGrid;

	/// <summary>
	/// Overall row counter.
	/// </summary>
	private int _row;

	/// <summary>
	/// Overall column counter.
	/// </summary>
	private int _column;

	#region Constructor

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="vm">View model.</param>
	public LogicTriggerDirectionView(LogicTriggerDirectionViewModel vm)
	{
		_vm = vm;
		// Must exist before CreateView and BindViewModel, which add the label localisation,
		// handlers and choice widgets to it.
		_viewLifecycle = [];
		CreateView();
		BindViewModel();
		StyleWidget();
		// Runs last so the view model pushes its current values into bindings that are already
		// attached.
		_vm.Invalidate();
	}

	#endregion

	#region Private

	/// <summary>
	/// Creates user interface.
	/// </summary>
	private void CreateView()
	{
		_directionHeading = new Label
		{
			Halign = Align.Start,
			HeightRequest = 15,
			MarginBottom = 5
		};
		Attach(_directionHeading, 0, 0, 1, 1);
		_choicesGrid = new Grid
		{
			Halign = Align.Start,
			Hexpand = false,
			Valign = Align.Start,
			Vexpand = false,
			ColumnHomogeneous = true,
			RowHomogeneous = true
		};
		Attach(_choicesGrid, 0, 1, 1, 1);
		Visible = true;
	}

	/// <summary>
	/// Binds view-model to view.
	/// </summary>
	private void BindViewModel()
	{
		_viewLifecycle.Add(_directionHeading.Localize("Triggers.LogicTriggerDirection"));
		// The handler is removed through the lifecycle, so the view model does not keep this view
		// alive after disposal.
		_vm.DirectionChoices.CollectionChanged += OnDirectionChoices;
		_viewLifecycle.Add(Disposable.Create(() =>
			_vm.DirectionChoices.CollectionChanged -= OnDirectionChoices));
		_viewLifecycle.Add(_vm.AttachMethodUp(
			() => _vm.IsAvailable,
			SetSensitive
		));
		// Adds the choices already present; later additions arrive through OnDirectionChoices.
		AddChoices(_vm.DirectionChoices);
	}

	/// <summary>
	/// Styles widgets.
	/// </summary>
	private void StyleWidget()
	{
		ThemedCssProvider cssProvider = new();
		cssProvider.ThemeWidget(_directionHeading);
		_viewLifecycle.Add(cssProvider);
	}

	/// <summary>
	/// Callback on collection changed.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="args">Event data.</param>
	/// <exception cref="ArgumentOutOfRangeException">Invalid argument.</exception>
	private void OnDirectionChoices(object? sender, NotifyCollectionChangedEventArgs args)
	{
		// Only Add and Reset are handled; Remove, Replace or Move throw, so the view model may
		// only append or clear the collection.
		switch (args.Action)
		{
			case NotifyCollectionChangedAction.Add:
				IEnumerable<LogicTriggerDirectionItemViewModel> newDirectionItems =
					args.NewItems!.OfType<LogicTriggerDirectionItemViewModel>();
				AddChoices(newDirectionItems);
				break;
			case NotifyCollectionChangedAction.Reset:
				// The layout counters restart so the next added choice lands at the first cell
				// again.
				_row = 0;
				_column = 0;
				// Children is read once as an array, so removing entries while looping does not
				// disturb the loop.
				foreach (Widget child in _choicesGrid.Children)
				{
					_choicesGrid.Remove(child);
					child.Dispose();
				}
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Populates edge choices.
	/// </summary>
	/// <param name="directionItems">Direction items.</param>
	private void AddChoices(IEnumerable<LogicTriggerDirectionItemViewModel> directionItems)
	{
		foreach (LogicTriggerDirectionItemViewModel directionItem in directionItems)
		{
			AddChoice(directionItem);
		}
	}

	/// <summary>
	/// Adds individual edge choice to the view.
	/// </summary>
	/// <param name="item">View model item.</param>
	private void AddChoice(LogicTriggerDirectionItemViewModel item)
	{
		// A view model with no registered view is skipped, and it does not advance the layout
		// counters.
		Widget? edge = _viewLocator.CreateView(item.GetType(), item) as Widget;
		if (edge is null)
		{
			return;
		}
		edge.Visible = true;
		_choicesGrid.Attach(edge, _column, _row, 1, 1);
		// Wraps after three columns. For example, the fourth choice goes to column 0 of row 1.
		_column = (_column + 1) % 3;
		if (_column == 0)
		{
			_row++;
		}

		// The choice widget is disposed with this view. Choices removed on Reset stay in this
		// collection until then.
		_viewLifecycle.Add(edge);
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
	/// Sets sensitivity on the widget.
	/// </summary>
	/// <param name="isAvailable">Is available.</param>
	private void SetSensitive(bool isAvailable)
	{
		Sensitive = isAvailable;
	}

	#endregion
}
