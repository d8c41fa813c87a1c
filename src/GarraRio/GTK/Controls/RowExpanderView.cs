/*
 * Shows a row of button views above a three-column grid of secondary buttons. The grid is filled
 * only while the view model reports Expanded and has collapsible items. The constructor builds the
 * button row and the CSS first, then subscribes to changes in CollapsibleViewModels, and every
 * change clears and rebuilds the grid. Views for each view model come from the resolved view
 * locator. The row widgets, the CSS provider and the subscription are collected in one
 * CompositeDisposable that Dispose releases. Style classes on the inner grid choose its background
 * and which of its corners are rounded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using static System.Linq.Enumerable;
using Math = System.Math;

namespace GarraRio.GTK.Controls;

public class RowExpanderView : Grid
{
	/// <summary>
	/// Only one of these is meant to be on collapsibleGrid at a time; SetCornerClass removes the
	/// others before adding the chosen one.
	/// </summary>
	private static readonly string[] CornerClasses = new string[3] { "both_cornered", "left_cornered", "right_cornered" };

	/// <summary>
	/// Kept one at a time in the same way by SetGridClass, switching between the transparent and
	/// the highlighted background.
	/// </summary>
	private static readonly string[] GridClasses = new string[2] { "ceb_grid_hidden", "ceb_grid_expanded" };

	private readonly ItemGroupRowViewModelBase viewModel;

	/// <summary>
	/// Resolved once per instance during field initialisation, before the constructor body runs.
	/// </summary>
	private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

	/// <summary>
	/// Homogeneous columns give the three buttons in each collapsible row equal widths.
	/// </summary>
	private readonly Grid collapsibleGrid = new Grid
	{
		ColumnHomogeneous = true
	};

	private readonly CompositeDisposable disposables;

	private ThemeCssProvider cssProvider;

	public RowExpanderView(ItemGroupRowViewModelBase vm)
	{
		viewModel = vm;
		// Must exist before CreateView, because BuildButtonRow and ApplyCssStyle both add to it.
		disposables = new CompositeDisposable();
		CreateView();
		// Runs after CreateView so collapsibleGrid is already attached and themed before the first
		// rebuild.
		SubscribeToCollapsibleChanges();
		ShowAll();
	}

	private void SubscribeToCollapsibleChanges()
	{
		// Wraps CollectionChanged as an observable, and disposing the subscription detaches the
		// handler. Any add, remove or reset triggers a full rebuild, not an incremental update.
		IDisposable disposable = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(delegate(NotifyCollectionChangedEventHandler h)
		{
			((INotifyCollectionChanged)viewModel.CollapsibleViewModels).CollectionChanged += h;
		}, delegate(NotifyCollectionChangedEventHandler h)
		{
			((INotifyCollectionChanged)viewModel.CollapsibleViewModels).CollectionChanged -= h;
		}).Subscribe(delegate
		{
			RebuildCollapsibleGrid();
		});
		disposables.Add(disposable);
		// The event only reports later changes, so the current contents are laid out here once.
		RebuildCollapsibleGrid();
	}

	private void CreateView()
	{
		BuildButtonRow();
		ApplyCssStyle();
	}

	private void BuildButtonRow()
	{
		// An empty horizontal Box spans all three columns of row 0; the button views are then
		// attached over the same row, one column each.
		Attach(new Box(Orientation.Horizontal, 0), 0, 0, 3, 1);
		// Read once from Current, so later changes to the button row list do not rebuild the row.
		IReadOnlyList<ViewModelBase> immutableList = viewModel.ButtonRowViewModels.Current;
		int count = immutableList.Count;
		for (int i = 0; i < count; i++)
		{
			// The view type is chosen from the runtime type of each view model, not its declared
			// type.
			Gtk.Widget widget = viewLocator.CreateView(((object)immutableList[i]).GetType(), immutableList[i]) as Gtk.Widget;
			disposables.Add(widget);
			Attach(widget, i, 0, 1, 1);
		}
		// Row 1 holds the collapsible grid, spanning three columns under the button row.
		Attach(collapsibleGrid, 0, 1, 3, 1);
		ShowAll();
	}

	private void RebuildCollapsibleGrid()
	{
		ClearCollapsibleGrid();
		Velbebex.Common.Types.Collections.ISynchronizedCollection<ViewModelBase> collapsibleViewModels = viewModel.CollapsibleViewModels;
		// An empty collection and a collapsed state both take the hidden branch, which leaves the
		// grid empty.
		if (collapsibleViewModels.Count != 0 && viewModel.Expanded)
		{
			int indexOfExpandedButton = viewModel.IndexOfExpandedButton;
			// For example, 7 items give ceil(7 / 3.0) = 3 rows.
			double rowCount = Math.Ceiling((double)collapsibleViewModels.Count / 3.0);
			for (int i = 0; i < collapsibleViewModels.Count; i++)
			{
				// Views that are not ThemedGridButton are skipped, leaving an empty cell at that
				// index.
				ThemedGridButton themedGridButton = viewLocator.CreateView(((object)collapsibleViewModels[i]).GetType(), collapsibleViewModels[i]) as ThemedGridButton;
				if (themedGridButton != null)
				{
					themedGridButton.Margin = 0;
					themedGridButton.Halign = Align.Fill;
					themedGridButton.Hexpand = true;
					themedGridButton.Hexpand = true;
					int row = i / 3;
					// Row-major layout: index 4 lands in row 1, column 1. The last-column flag
					// passed below is true only for the final item or for index 2.
					int column = i % 3;
					// Row is 0-based while rowCount is a count, so the last row is rowCount - 1.
					ApplyButtonCorners(rowCount, themedGridButton, i == collapsibleViewModels.Count - 1 || i == 2, column == 0, row == 0, (double)row == rowCount - 1);
					collapsibleGrid.Attach(themedGridButton, column, row, 1, 1);
				}
			}
			SetGridClass("ceb_grid_expanded");
			// Rounding follows which button-row entry is expanded: index 0 gives right_cornered,
			// index 2 gives left_cornered, and anything else gives both_cornered.
			SetCornerClass(indexOfExpandedButton switch
			{
				2 => "left_cornered", 
				0 => "right_cornered", 
				_ => "both_cornered", 
			});
		}
		else
		{
			SetGridClass("ceb_grid_hidden");
		}
		ShowAll();
	}

	/// <summary>
	/// With more than one row, only the first and last columns of the first and last rows get
	/// rounded corners. With 5 items in 2 rows, index 0 is top-left, index 2 top-right, index 3
	/// bottom-left and index 4 bottom-right. With one row, only the outer sides are rounded.
	/// </summary>
	private static void ApplyButtonCorners(double rowCount, ThemedGridButton button, bool isLastColumn, bool isFirstColumn, bool isFirstRow, bool isLastRow)
	{
		if (rowCount > 1.0)
		{
			if (isFirstRow)
			{
				if (isFirstColumn)
				{
					button.SetLeftTopCornered();
					return;
				}
				if (isLastColumn)
				{
					button.SetRightTopCornered();
					return;
				}
			}
			else if (isLastRow)
			{
				if (isFirstColumn)
				{
					button.SetLeftBottomCornered();
					return;
				}
				if (isLastColumn)
				{
					button.SetRightBottomCornered();
					return;
				}
			}
		}
		else
		{
			if (isFirstColumn)
			{
				button.SetLeftSideCornered();
				return;
			}
			if (isLastColumn)
			{
				button.SetRightSideCornered();
			}
		}
	}

	/// <summary>
	/// Always takes the child at index 0, so the index stays valid while the list shrinks. Each
	/// removed button is disposed here because it is not in disposables.
	/// </summary>
	private void ClearCollapsibleGrid()
	{
		while (collapsibleGrid.Children.Length != 0)
		{
			Gtk.Widget widget = collapsibleGrid.Children[0];
			collapsibleGrid.Remove(widget);
			((GLib.Object)widget).Dispose();
		}
	}

	protected virtual void ApplyCssStyle()
	{
		// Placeholders in double braces are filled from theme values. {{$disabled}} refers to the
		// variable the engine defines below.
		string css = "\r\n@define-color ceb_normal_colour {{MultiStateNormalForegroundColor}};\r\n@define-color ceb_disabled_colour {{MultiStateDisabledForegroundColor}};\r\n\r\n@define-color ceb_normal_bg_colour {{MultiStateNormalBackgroundColor}};\r\n@define-color ceb_disabled_bg_colour {{MultiStateDisabledBackgroundColor}};\r\n\r\n.ceb_button,\r\n.ceb_button * {\r\n  box-shadow: none;\r\n  text-shadow: none;\r\n  border: none;\r\n  border-image: none;\r\n  background-image: none;\r\n  color: @ceb_normal_colour;\r\n  background-color: @ceb_normal_bg_colour;\r\n  font-size: {{$mediumFont}};\r\n}\r\n\r\n.ceb_box {\r\ncolor: transparent;\r\nborder-color: transparent;\r\nbackground-color: transparent;\r\n}\r\n\r\n.ceb_button:{{$disabled}},\r\n.ceb_button:{{$disabled}} * {\r\n  color: @ceb_disabled_colour;\r\n  background-color: @ceb_disabled_bg_colour;\r\n  background-image: none;\r\n}\r\n\r\n.ceb_grid_expanded {\r\nbackground-color: {{UpDownGroupContainerHighlightedBackgroundColor}};\r\nborder-color: transparent;\r\n}\r\n\r\n.ceb_grid_hidden {\r\nbackground-color: transparent;\r\nborder-color: transparent;\r\n}\r\n\r\n.both_cornered {\r\nborder-radius: {{$normalCornerRadius}};\r\n}\r\n\r\n.left_cornered{\r\nborder-radius: {{$normalCornerRadius}} 0px 5px {{$normalCornerRadius}};\r\n}\r\n\r\n.right_cornered{\r\nborder-radius: 0px {{$normalCornerRadius}} {{$normalCornerRadius}} {{$normalCornerRadius}};\r\n}\r\n";
		VariableSubstitutionEngine variableSubstitutionEngine = new VariableSubstitutionEngine();
		// Maps the disabled pseudo-class name by GTK version: "insensitive" for 3.18, and
		// "disabled" as the entry with no version.
		variableSubstitutionEngine.Define("disabled", new List<VariableMapping>(2)
		{
			new VariableMapping(new GtkVersion(3u, 18u),
			"insensitive"),
			new VariableMapping((GtkVersion?)null, "disabled")
		});
		VariableSubstitutionEngine engine = variableSubstitutionEngine;
		cssProvider = new ThemeCssProvider(css, engine);
		// Only collapsibleGrid is themed by this provider, starting with these two class names.
		cssProvider.ThemeWidget(collapsibleGrid, new string[2] { "collapse_grid", "both_corned" }, false);
		disposables.Add(cssProvider);
	}

	/// <summary>
	/// Removes every other corner class that is present and then adds the active one, so repeated
	/// rebuilds leave a single corner class.
	/// </summary>
	private void SetCornerClass(string activeCornerClass)
	{
		string[] array = CornerClasses.Where((string candidate) => candidate != activeCornerClass).ToArray();
		foreach (string className in array)
		{
			if (((Gtk.Widget)collapsibleGrid).StyleContext.ListClasses().Any((string existing) => existing == className))
			{
				((Gtk.Widget)collapsibleGrid).StyleContext.RemoveClass(className);
			}
		}
		((Gtk.Widget)collapsibleGrid).StyleContext.AddClass(activeCornerClass);
	}

	/// <summary>
	/// Same approach as SetCornerClass, applied to the hidden and expanded background classes.
	/// </summary>
	private void SetGridClass(string activeGridClass)
	{
		string[] array = GridClasses.Where((string candidate) => candidate != activeGridClass).ToArray();
		foreach (string className in array)
		{
			if (((Gtk.Widget)collapsibleGrid).StyleContext.ListClasses().Any((string existing) => existing == className))
			{
				((Gtk.Widget)collapsibleGrid).StyleContext.RemoveClass(className);
			}
		}
		((Gtk.Widget)collapsibleGrid).StyleContext.AddClass(activeGridClass);
	}

	/// <summary>
	/// The grid's buttons are disposed first, then the row widgets, subscription and provider;
	/// base.Dispose runs in both cases.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			ClearCollapsibleGrid();
			disposables.Dispose();
		}
		base.Dispose(disposing);
	}
}
