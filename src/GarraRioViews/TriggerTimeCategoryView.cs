/*
 * Shows a trigger time category as a condition view above a row holding two pulse time views, each
 * built by the view locator from a child of the category view model. The whole view follows the
 * category's IsVisible flag, and each child follows its own flag. After any child changes, the
 * row, the inner container and the view itself are recomputed, so each is hidden once nothing
 * inside it is visible. The constructor invalidates the category and all three children after the
 * trackers are attached.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Triggers.Properties;

namespace GarraRioViews;

internal sealed class TriggerTimeCategoryView : VBox
{
	private readonly TriggerOptionsPanelTimeCategoryViewModel viewModel;

	private VBox container;

	private HBox pulseTimesBox;

	private Widget conditionView;

	private Widget pulseTime1View;

	private Widget pulseTime2View;

	private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

	private readonly CompositeDisposable disposables = new CompositeDisposable();

	public TriggerTimeCategoryView(TriggerOptionsPanelTimeCategoryViewModel dataContext)
	{
		viewModel = dataContext;
		InitializeComponents();
		InitializeTrackers();
		viewModel.Invalidate();
		viewModel.TriggerConditionVM.Invalidate();
		viewModel.TriggerPulseTime1VM.Invalidate();
		viewModel.TriggerPulseTime2VM.Invalidate();
	}

	private void InitializeComponents()
	{
		base.Halign = Align.Fill;
		base.Hexpand = true;
		base.Valign = Align.Start;
		base.Vexpand = false;
		// 182 matches the row's width. Each pulse time view gets 87, so the two side by side take
		// 174 and, packed at opposite ends, leave about 8 pixels between them.
		conditionView = viewLocator.CreateView(viewModel.TriggerConditionVM.GetType(), new object[2] { viewModel.TriggerConditionVM, 182 }) as Widget;
		pulseTime1View = viewLocator.CreateView(viewModel.TriggerPulseTime1VM.GetType(), new object[2] { viewModel.TriggerPulseTime1VM, 87 }) as Widget;
		pulseTime2View = viewLocator.CreateView(viewModel.TriggerPulseTime2VM.GetType(), new object[2] { viewModel.TriggerPulseTime2VM, 87 }) as Widget;
		// A missing view ends construction early, leaving pulseTimesBox and container unset.
		if (conditionView == null || pulseTime1View == null || pulseTime2View == null)
		{
			return;
		}
		disposables.Add(conditionView);
		disposables.Add(pulseTime1View);
		disposables.Add(pulseTime2View);
		pulseTimesBox = new HBox(homogeneous: false, 0)
		{
			WidthRequest = 182,
			Halign = Align.Fill,
			Hexpand = true
		};
		pulseTimesBox.PackStart(pulseTime1View, expand: false, fill: false, 0u);
		pulseTimesBox.PackEnd(pulseTime2View, expand: false, fill: false, 0u);
		container = new VBox(homogeneous: false, 0)
		{
			Halign = Align.Fill,
			Hexpand = true,
			Valign = Align.Start,
			Vexpand = false
		};
		container.PackStart(conditionView, expand: false, fill: false, 0u);
		container.PackStart(pulseTimesBox, expand: false, fill: false, 0u);
		PackStart(container, expand: false, fill: false, 0u);
	}

	private void InitializeTrackers()
	{
		// These subscriptions go into the disposables with the views, so they end when this view
		// is disposed.
		Expression<Func<bool>> expressionIsVisibleExpression = () => viewModel.IsVisible;
		disposables.Add(viewModel.AttachMethodUp(expressionIsVisibleExpression, SetVisible));
		Expression<Func<bool>> expressionIsVisibleExpression2 = () => viewModel.TriggerPulseTime1VM.IsVisible;
		disposables.Add(viewModel.TriggerPulseTime1VM.AttachMethodUp(expressionIsVisibleExpression2, InvalidatePulseTimes));
		Expression<Func<bool>> expressionIsVisibleExpression3 = () => viewModel.TriggerPulseTime2VM.IsVisible;
		disposables.Add(viewModel.TriggerPulseTime2VM.AttachMethodUp(expressionIsVisibleExpression3, InvalidatePulseTimes2));
		Expression<Func<bool>> expressionIsVisibleExpression4 = () => viewModel.TriggerConditionVM.IsVisible;
		disposables.Add(viewModel.TriggerConditionVM.AttachMethodUp(expressionIsVisibleExpression4, InvalidatePulseTimes3));
	}

	/// <summary>
	/// Both the category flag and the child handlers call this, so whichever ran last decides
	/// whether the view is shown.
	/// </summary>
	private void SetVisible(bool visible)
	{
		if (visible)
		{
			Show();
		}
		else
		{
			Hide();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			disposables.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InvalidatePulseTimes(bool visible)
	{
		// Pulse time 1 is switched through Visible only, without the NoShowAll handling used for
		// pulse time 2.
		pulseTime1View.Visible = visible;
		// Worked case: pulse 1 hidden, pulse 2 visible and condition hidden gives a visible row, a
		// visible container and a shown view. With all three hidden, the row, the container and
		// the view are hidden.
		pulseTimesBox.Visible = pulseTime1View.Visible || pulseTime2View.Visible;
		container.Visible = pulseTimesBox.Visible || conditionView.Visible;
		SetVisible(container.Visible);
	}

	private void InvalidatePulseTimes2(bool visible)
	{
		// NoShowAll keeps a ShowAll on a parent from showing the second time when it is not used;
		// shown again, its children are shown with it.
		pulseTime2View.NoShowAll = !visible;
		if (visible)
		{
			pulseTime2View.ShowAll();
		}
		else
		{
			pulseTime2View.Hide();
		}
		pulseTimesBox.Visible = pulseTime1View.Visible || pulseTime2View.Visible;
		container.Visible = pulseTimesBox.Visible || conditionView.Visible;
		SetVisible(container.Visible);
	}

	private void InvalidatePulseTimes3(bool visible)
	{
		// This is the same roll-up as in the pulse handlers, starting from the condition view's
		// new state.
		conditionView.Visible = visible;
		pulseTimesBox.Visible = pulseTime1View.Visible || pulseTime2View.Visible;
		container.Visible = pulseTimesBox.Visible || conditionView.Visible;
		SetVisible(container.Visible);
	}
}
