/*
 * Builds the trigger options panel as one fixed-width column inside a themed slider. The view
 * locator creates the sub-views for mode, segment, type, logic and digital trigger settings from
 * the panel view model's children. Three expanders wrap the source, time qualifier and horizontal
 * categories. Each expander or section is shown or hidden as its view model's visibility flag
 * changes, through handlers attached after the widgets exist. The created widgets and the tracker
 * subscriptions go into one disposable group, which is released when the view is disposed.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRioViews;

internal sealed class TriggerOptionsPanelView : OptionsPanelViewBase<TriggerOptionsPanelViewModel>
{
	private readonly TriggerOptionsPanelViewModel viewModel;

	private Widget logicTriggerView;

	/// <summary>
	/// Wraps the digital trigger view so that the digital visibility handler can hide or show the
	/// whole section.
	/// </summary>
	private Box digitalTriggerBox;

	private GarraRio.GTK.Controls.SubViewExpander triggerSourceExpander;

	private GarraRio.GTK.Controls.SubViewExpander horizontalExpander;

	private GarraRio.GTK.Controls.SubViewExpander timeQualifierExpander;

	/// <summary>
	/// Collects the sub-views, expanders, slider and tracker subscriptions so that one dispose
	/// releases all of them.
	/// </summary>
	private readonly CompositeDisposable disposables = new CompositeDisposable();

	private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

	public TriggerOptionsPanelView(TriggerOptionsPanelViewModel dataContext)
		: base(dataContext, false)
	{
		viewModel = dataContext;
		InitializeComponents();
		InitializeTrackers();
		// Invalidate runs last, after InitializeTrackers has attached the visibility handlers, so
		// any change it raises reaches them.
		viewModel.Invalidate();
	}

	private void InitializeComponents()
	{
		base.Valign = Align.Fill;
		base.Halign = Align.Fill;
		// The second argument, 182, matches the column's WidthRequest below. The segment, digital
		// and logic views get only their view model.
		Widget widget = viewLocator.CreateView(viewModel.TriggerTypeVM.GetType(), new object[2] { viewModel.TriggerTypeVM, 182 }) as Widget;
		Widget widget2 = viewLocator.CreateView(viewModel.TriggerModeVM.GetType(), new object[2] { viewModel.TriggerModeVM, 182 }) as Widget;
		Widget widget3 = viewLocator.CreateView(viewModel.TriggerSegmentVM.GetType(), new object[1] { viewModel.TriggerSegmentVM }) as Widget;
		Widget widget4 = viewLocator.CreateView(viewModel.DigitalTriggerViewModel.GetType(), new object[1] { viewModel.DigitalTriggerViewModel }) as Widget;
		logicTriggerView = viewLocator.CreateView(viewModel.LogicTriggerViewModel.GetType(), new object[1] { viewModel.LogicTriggerViewModel }) as Widget;
		triggerSourceExpander = new GarraRio.GTK.Controls.SubViewExpander(viewModel.ChannelCategoryViewModel, "Triggers.TriggerSource")
		{
			MarginTop = 15
		};
		horizontalExpander = new GarraRio.GTK.Controls.SubViewExpander(viewModel.HorizontalCategoryViewModel, "Triggers.Horizontal")
		{
			MarginTop = 15
		};
		timeQualifierExpander = new GarraRio.GTK.Controls.SubViewExpander(viewModel.TimeCategoryViewModel, "Triggers.TimeQualifier")
		{
			MarginTop = 15
		};
		// If any expander is null or the locator gives no widget for any of the five view models,
		// construction stops here. Nothing is added to the disposables and no content is set.
		if (triggerSourceExpander == null || horizontalExpander == null || timeQualifierExpander == null || widget == null || widget2 == null || widget3 == null || widget4 == null || logicTriggerView == null)
		{
			return;
		}
		disposables.Add(widget);
		disposables.Add(widget2);
		disposables.Add(widget3);
		disposables.Add(triggerSourceExpander);
		disposables.Add(horizontalExpander);
		disposables.Add(timeQualifierExpander);
		disposables.Add(widget4);
		disposables.Add(logicTriggerView);
		VBox vBox = new VBox(homogeneous: false, 0)
		{
			WidthRequest = 182,
			MarginTop = 10,
			MarginRight = 2,
			Valign = Align.Start,
			Halign = Align.End,
			Hexpand = false,
			Vexpand = true
		};
		Grid grid = new Grid
		{
			ColumnHomogeneous = true
		};
		// The empty box spans all three equal-width columns of row 0, and the segment view is laid
		// over the first two. The segment view therefore gets two thirds of the row, roughly 121
		// of 182 pixels.
		grid.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 3, 1);
		grid.Attach(widget3, 0, 0, 2, 1);
		digitalTriggerBox = new Box(Orientation.Horizontal, 0);
		digitalTriggerBox.Add(widget4);
		// Packing order sets the top-to-bottom order: mode, segment, type, source expander, logic,
		// digital, time qualifier, horizontal.
		vBox.PackStart(widget2, expand: false, fill: false, 0u);
		vBox.PackStart(grid, expand: false, fill: false, 0u);
		vBox.PackStart(widget, expand: false, fill: false, 0u);
		vBox.PackStart(triggerSourceExpander, expand: false, fill: false, 0u);
		vBox.PackStart(logicTriggerView, expand: false, fill: false, 0u);
		vBox.PackStart(digitalTriggerBox, expand: false, fill: false, 0u);
		vBox.PackStart(timeQualifierExpander, expand: false, fill: false, 0u);
		vBox.PackStart(horizontalExpander, expand: false, fill: false, 0u);
		GarraRio.GTK.Controls.Themed.ThemedSlider themedSlider = new GarraRio.GTK.Controls.Themed.ThemedSlider(true, false, false, null, null)
		{
			Halign = Align.End,
			Valign = Align.Fill,
			Hexpand = false,
			Vexpand = true,
			MarginBottom = 10,
			MarginRight = 1
		};
		// The expanders start from the category view models' current flags. Later changes arrive
		// through the handlers attached in InitializeTrackers.
		SetViewVisible(viewModel.ChannelCategoryViewModel.IsVisible, triggerSourceExpander);
		SetViewVisible(viewModel.TimeCategoryViewModel.IsVisible, timeQualifierExpander);
		SetViewVisible(viewModel.HorizontalCategoryViewModel.IsVisible, horizontalExpander);
		themedSlider.AddWithViewport(vBox);
		base.SetContent(themedSlider);
		disposables.Add(themedSlider);
	}

	private void InitializeTrackers()
	{
		// Each expression names the watched property, and the handler receives the new bool.
		// Category flags are watched on their own view models, while the digital and logic flags
		// are watched on the panel view model. Each returned subscription is kept in the
		// disposables, so it ends with the view.
		Expression<Func<bool>> expressionIsVisibleExpression = () => viewModel.ChannelCategoryViewModel.IsVisible;
		disposables.Add(viewModel.ChannelCategoryViewModel.AttachMethodUp(expressionIsVisibleExpression, TriggerSourceVisibleChanged));
		Expression<Func<bool>> expressionIsVisibleExpression2 = () => viewModel.TimeCategoryViewModel.IsVisible;
		disposables.Add(viewModel.TimeCategoryViewModel.AttachMethodUp(expressionIsVisibleExpression2, TriggerTimeVisibleChanged));
		Expression<Func<bool>> expressionIsVisibleExpression3 = () => viewModel.HorizontalCategoryViewModel.IsVisible;
		disposables.Add(viewModel.HorizontalCategoryViewModel.AttachMethodUp(expressionIsVisibleExpression3, TriggerHorizontalVisibleChanged));
		Expression<Func<bool>> expressionIsVisibleExpression4 = () => viewModel.DigitalVisible;
		disposables.Add(viewModel.AttachMethodUp(expressionIsVisibleExpression4, TriggerDigitalVisibleChanged));
		Expression<Func<bool>> expressionIsVisibleExpression5 = () => viewModel.LogicVisible;
		disposables.Add(viewModel.AttachMethodUp(expressionIsVisibleExpression5, TriggerLogicVisibleChanged));
		Expression<Func<object>> expInstance = () => Title;
		disposables.Add(this.Localize(expInstance, "Triggers.Title"));
	}

	/// <summary>
	/// Used for the expanders. True shows only the expander widget itself. False hides it through
	/// HideAndDisableShowAll, the same call SetSectionVisible uses.
	/// </summary>
	private static void SetViewVisible(bool visible, Widget view)
	{
		if (visible)
		{
			view.Show();
		}
		else
		{
			view.HideAndDisableShowAll();
		}
	}

	/// <summary>
	/// Child widgets and subscriptions are released only on an explicit dispose, before the base
	/// class does its own cleanup.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			disposables.Dispose();
		}
		base.Dispose(disposing);
	}

	private void TriggerSourceVisibleChanged(bool visible)
	{
		SetViewVisible(visible, triggerSourceExpander);
	}

	private void TriggerTimeVisibleChanged(bool visible)
	{
		SetViewVisible(visible, timeQualifierExpander);
	}

	private void TriggerHorizontalVisibleChanged(bool visible)
	{
		SetViewVisible(visible, horizontalExpander);
	}

	/// <summary>
	/// The digital and logic sections are hidden from the panel's ShowAll while their type is not
	/// chosen, and are shown with their children when it is.
	/// </summary>
	private void TriggerDigitalVisibleChanged(bool visible)
	{
		SetSectionVisible(visible, digitalTriggerBox);
	}

	private void TriggerLogicVisibleChanged(bool visible)
	{
		SetSectionVisible(visible, logicTriggerView);
	}

	/// <summary>
	/// Unlike SetViewVisible, showing here goes through ShowAndEnableShowAll rather than a plain
	/// Show.
	/// </summary>
	private static void SetSectionVisible(bool visible, Widget view)
	{
		if (visible)
		{
			view.ShowAndEnableShowAll();
		}
		else
		{
			view.HideAndDisableShowAll();
		}
	}
}
