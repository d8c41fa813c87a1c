/*
 * Lays out a grid of three horizontal trigger option views, created by the view locator for the
 * child view models of one category view model, and follows each child's IsVisible. Pre-trigger
 * sits alone in the first row; time delay and holdoff share the second row in columns 0 and 1.
 * Each child handler sets its widget's Visible and then applies the category's own visibility to
 * the grid again. Widgets and subscriptions go into one CompositeDisposable that the panel
 * disposes.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;


namespace GarraRioViews;

/// <summary>
/// Represents the widget for a trigger horizontal panel.
/// </summary>
internal sealed class TriggerHorizontalPanel
	: Grid
{
	private readonly TriggerOptionsPanelHorizontalCategoryViewModel triggerOptionsPanelHorizontalCategoryViewModel;
	private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
	/// <summary>
	/// Holds the three child widgets and the four subscriptions from BindProperties, so Dispose
	/// releases them together.
	/// </summary>
	private readonly CompositeDisposable disposables = new();

	private Widget? triggerPreTriggerWidget;
	private Widget? triggerTimeDelayWidget;
	private Widget? triggerHoldoffWidget;


	#region Constructor

	/// <summary>
	/// Initialises a new instance of the <see cref="TriggerHorizontalPanel"/> class.
	/// </summary>
	public TriggerHorizontalPanel(
		TriggerOptionsPanelHorizontalCategoryViewModel triggerOptionsPanelHorizontalCategoryViewModel)
	{
		this.triggerOptionsPanelHorizontalCategoryViewModel = triggerOptionsPanelHorizontalCategoryViewModel;

		// Layout comes before binding because the child handlers use the widget fields assigned
		// here.
		this.InitialiseControl();
		this.BindProperties();

		//Initial invalidate.
		this.triggerOptionsPanelHorizontalCategoryViewModel.Invalidate();

		// Invalidating after binding pushes the current visibility into the handlers for all three
		// child view models.
		this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerPreTriggerVM.Invalidate();
		this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerTimeDelayVM.Invalidate();
		this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerHoldoffVM.Invalidate();
	}

	#endregion


	#region Private Methods

	/// <summary>
	/// Initialises the control.
	/// </summary>
	private void InitialiseControl()
	{
		this.Halign = Align.Fill;
		this.Hexpand = true;

		this.Valign = Align.Start;
		this.Vexpand = false;

		// Puts 8 pixels between the grid's columns, which separates time delay from holdoff in the
		// second row.
		this.ColumnSpacing = 8u;

		// Only the pre-trigger view gets an extra numeric argument; the other two views are
		// created without one.
		this.triggerPreTriggerWidget = this.viewLocator.CreateView(this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerPreTriggerVM.GetType(), this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerPreTriggerVM, 87) as Widget;
		this.triggerTimeDelayWidget = this.viewLocator.CreateView(this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerTimeDelayVM.GetType(), this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerTimeDelayVM) as Widget;
		this.triggerHoldoffWidget = this.viewLocator.CreateView(this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerHoldoffVM.GetType(), this.triggerOptionsPanelHorizontalCategoryViewModel.TriggerHoldoffVM) as Widget;

		// If any view is not a Widget, nothing is attached or added to disposables, and the grid
		// stays empty.
		if (this.triggerPreTriggerWidget == null || this.triggerTimeDelayWidget == null || this.triggerHoldoffWidget == null)
			return;

		this.disposables.Add(this.triggerPreTriggerWidget);
		this.disposables.Add(this.triggerTimeDelayWidget);
		this.disposables.Add(this.triggerHoldoffWidget);

		// Attach takes column, row, width and height. Pre-trigger goes to column 0 row 0, time
		// delay to column 0 row 1, and holdoff to column 1 row 1, each spanning one cell.
		this.Attach(this.triggerPreTriggerWidget, 0, 0, 1, 1);
		this.Attach(this.triggerTimeDelayWidget, 0, 1, 1, 1);
		this.Attach(this.triggerHoldoffWidget, 1, 1, 1, 1);
	}

	/// <summary>
	/// Binds all properties to events.
	/// </summary>
	private void BindProperties()
	{
		this.disposables.Add(triggerOptionsPanelHorizontalCategoryViewModel.AttachMethodUp(() => triggerOptionsPanelHorizontalCategoryViewModel.IsVisible, OnVisibilityChanged));

		this.disposables.Add(triggerOptionsPanelHorizontalCategoryViewModel.TriggerPreTriggerVM.AttachMethodUp(() => triggerOptionsPanelHorizontalCategoryViewModel.TriggerPreTriggerVM.IsVisible, OnTriggerPreTriggerVisibilityChanged));
		this.disposables.Add(triggerOptionsPanelHorizontalCategoryViewModel.TriggerTimeDelayVM.AttachMethodUp(() => triggerOptionsPanelHorizontalCategoryViewModel.TriggerTimeDelayVM.IsVisible, OnTriggerTimeDelayVisibilityChanged));
		this.disposables.Add(triggerOptionsPanelHorizontalCategoryViewModel.TriggerHoldoffVM.AttachMethodUp(() => triggerOptionsPanelHorizontalCategoryViewModel.TriggerHoldoffVM.IsVisible, OnTriggerHoldoffVisibilityChanged));
	}

	/// <summary>
	/// Method that handles the Visibility event.
	/// </summary>
	private void OnVisibilityChanged(bool isVisible)
	{
		// Affects only the grid; the children keep the Visible values set by their own handlers.
		if (isVisible)
		{
			this.Show();
		}
		else
		{
			this.Hide();
		}
	}

	protected override void Dispose(bool disposing)
	{
		// Child widgets and subscriptions are released only on an explicit dispose; the base class
		// cleanup runs in both cases.
		if (disposing)
		{
			this.disposables.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Method that handles the triggerPreTriggerViewModel visibility event.
	/// </summary>
	private void OnTriggerPreTriggerVisibilityChanged(bool isVisible)
	{
		// Sets Visible directly, without NoShowAll. It then reruns the panel handler with the
		// category's current IsVisible, so the grid's visibility follows the category after each
		// child change.
		this.triggerPreTriggerWidget!.Visible = isVisible;
		this.OnVisibilityChanged(this.triggerOptionsPanelHorizontalCategoryViewModel.IsVisible);
	}

	/// <summary>
	/// Method that handles the triggerTimeDelayViewModel visibility event.
	/// </summary>
	private void OnTriggerTimeDelayVisibilityChanged(bool isVisible)
	{
		this.triggerTimeDelayWidget!.Visible = isVisible;
		this.OnVisibilityChanged(this.triggerOptionsPanelHorizontalCategoryViewModel.IsVisible);
	}

	/// <summary>
	/// Method that handles the triggerHoldoffViewModel visibility event.
	/// </summary>
	private void OnTriggerHoldoffVisibilityChanged(bool isVisible)
	{
		this.triggerHoldoffWidget!.Visible = isVisible;
		this.OnVisibilityChanged(this.triggerOptionsPanelHorizontalCategoryViewModel.IsVisible);
	}

	#endregion
}
