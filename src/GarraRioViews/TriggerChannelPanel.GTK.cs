/*
 * Builds a vertical panel of trigger channel options from views that the view locator creates for
 * the child view models of one category view model, and keeps each widget's visibility in step
 * with its view model's IsVisible. The constructor lays the widgets out, then attaches the
 * handlers, then invalidates the view models, in that order. Threshold 1 and threshold 2 share one
 * row. When threshold 2 is hidden, the hysteresis widget moves to the end of that row, and when
 * threshold 2 is shown, hysteresis goes back to a row of its own. Child widgets and handler
 * subscriptions go into one CompositeDisposable that is disposed with the panel.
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
/// Represents the widget for a trigger channel source panel.
/// </summary>
internal sealed class TriggerChannelPanel
	: VBox
{
	private readonly TriggerOptionsPanelChannelCategoryViewModel triggerOptionsPanelChannelCategoryViewModel;
	/// <summary>
	/// Resolved from the IoC container's default instance at field initialisation, which runs
	/// before the constructor body, so InitialiseControl can already use it.
	/// </summary>
	private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
	/// <summary>
	/// Holds the six child widgets and all seven subscriptions from BindProperties, so one Dispose
	/// call releases them together.
	/// </summary>
	private readonly CompositeDisposable disposables = new();

	private Widget? triggerAnalogSourceWidget;
	private Widget? triggerPulseSourceWidget;
	private Widget? triggerDirectionWidget;
	private Widget? triggerThreshold1Widget;
	private Widget? triggerThreshold2Widget;
	private Widget? triggerHysteresisWidget;
	/// <summary>
	/// Row with threshold 1 at its start and, at its end, either threshold 2 or, while threshold 2
	/// is hidden, the hysteresis widget.
	/// </summary>
	private HBox? thresholdsBox;
	/// <summary>
	/// Separate row for the hysteresis widget, used only while threshold 2 is visible.
	/// </summary>
	private HBox? hysteresisBox;


	#region Constructor

	/// <summary>
	/// Initialises a new instance of the <see cref="TriggerChannelPanel"/> class.
	/// </summary>
	public TriggerChannelPanel(
		TriggerOptionsPanelChannelCategoryViewModel triggerOptionsPanelChannelCategoryViewModel)
	{
		this.triggerOptionsPanelChannelCategoryViewModel = triggerOptionsPanelChannelCategoryViewModel;

		// Layout must come before binding, because every handler uses the widget fields and boxes
		// that InitialiseControl assigns.
		this.InitialiseControl();
		this.BindProperties();

		//Initial invalidate.
		this.triggerOptionsPanelChannelCategoryViewModel.Invalidate();

		// The child view models are invalidated only after BindProperties, so any notification
		// they raise reaches handlers that are already attached.
		this.triggerOptionsPanelChannelCategoryViewModel.TriggerAnalogSourceVM.Invalidate();
		this.triggerOptionsPanelChannelCategoryViewModel.TriggerPulseSourceVM.Invalidate();
		this.triggerOptionsPanelChannelCategoryViewModel.TriggerDirectionVM.Invalidate();
		this.triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold1VM.Invalidate();
		this.triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold2VM.Invalidate();
		this.triggerOptionsPanelChannelCategoryViewModel.TriggerHysteresisVM.Invalidate();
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

		// CreateView receives the view model's runtime type, the instance and extra numeric
		// arguments; the direction view gets two. A result that is not a Widget becomes null
		// through the as cast.
		this.triggerAnalogSourceWidget = this.viewLocator.CreateView(this.triggerOptionsPanelChannelCategoryViewModel.TriggerAnalogSourceVM.GetType(), this.triggerOptionsPanelChannelCategoryViewModel.TriggerAnalogSourceVM, 182) as Widget;
		this.triggerPulseSourceWidget = this.viewLocator.CreateView(this.triggerOptionsPanelChannelCategoryViewModel.TriggerPulseSourceVM.GetType(), this.triggerOptionsPanelChannelCategoryViewModel.TriggerPulseSourceVM, 182) as Widget;
		this.triggerDirectionWidget = this.viewLocator.CreateView(this.triggerOptionsPanelChannelCategoryViewModel.TriggerDirectionVM.GetType(), this.triggerOptionsPanelChannelCategoryViewModel.TriggerDirectionVM, 126, 182) as Widget;
		this.triggerThreshold1Widget = this.viewLocator.CreateView(this.triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold1VM.GetType(), this.triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold1VM, 87) as Widget;
		this.triggerThreshold2Widget = this.viewLocator.CreateView(this.triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold2VM.GetType(), this.triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold2VM, 87) as Widget;
		this.triggerHysteresisWidget = this.viewLocator.CreateView(this.triggerOptionsPanelChannelCategoryViewModel.TriggerHysteresisVM.GetType(), this.triggerOptionsPanelChannelCategoryViewModel.TriggerHysteresisVM, 87) as Widget;

		// If any view is missing, the method returns before anything is added to disposables or
		// packed. The panel then stays without children and both boxes stay null.
		if (this.triggerAnalogSourceWidget == null || this.triggerPulseSourceWidget == null || this.triggerDirectionWidget == null || this.triggerThreshold1Widget == null || this.triggerThreshold2Widget == null || this.triggerHysteresisWidget == null)
			return;

		this.disposables.Add(this.triggerAnalogSourceWidget);
		this.disposables.Add(this.triggerPulseSourceWidget);
		this.disposables.Add(this.triggerDirectionWidget);
		this.disposables.Add(this.triggerThreshold1Widget);
		this.disposables.Add(this.triggerThreshold2Widget);
		this.disposables.Add(this.triggerHysteresisWidget);

		// WidthRequest uses the same literal, 182, that is passed when the source views are
		// created.
		this.thresholdsBox = new HBox(false, 0)
		{
			WidthRequest = 182,

			Halign = Align.Fill,
			Hexpand = true,
		};

		// Threshold 1 is packed at the start and threshold 2 at the end, so when both are visible
		// they sit at opposite edges of the row.
		this.thresholdsBox!.PackStart(this.triggerThreshold1Widget, false, false, 0);
		this.thresholdsBox!.PackEnd(this.triggerThreshold2Widget, false, false, 0);

		this.hysteresisBox = new HBox(false, 0)
		{
			Halign = Align.Start,
			Hexpand = false,
		};

		this.hysteresisBox!.PackStart(this.triggerHysteresisWidget, false, false, 0);

		// Matches the starting placement to threshold 2's current visibility. If threshold 2 is
		// hidden, it is removed and hysteresis moves into thresholdsBox before anything is packed
		// into the panel.
		this.UpdateThresholdLayout(this.triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold2VM.IsVisible);

		// Order from top to bottom: analog source, pulse source, thresholds row, hysteresis row,
		// direction.
		this.PackStart(this.triggerAnalogSourceWidget, false, false, 0);
		this.PackStart(this.triggerPulseSourceWidget, false, false, 0);

		this.PackStart(this.thresholdsBox, false, false, 0);
		this.PackStart(this.hysteresisBox, false, false, 0);

		this.PackStart(this.triggerDirectionWidget, false, false, 0);
	}

	/// <summary>
	/// Binds all properties to events.
	/// </summary>
	private void BindProperties()
	{
		this.disposables.Add(triggerOptionsPanelChannelCategoryViewModel.AttachMethodUp(() => triggerOptionsPanelChannelCategoryViewModel.IsVisible, OnVisibilityChanged));

		this.disposables.Add(triggerOptionsPanelChannelCategoryViewModel.TriggerAnalogSourceVM.AttachMethodUp(() => triggerOptionsPanelChannelCategoryViewModel.TriggerAnalogSourceVM.IsVisible, OnTriggerAnalogSourceVisibilityChanged));
		this.disposables.Add(triggerOptionsPanelChannelCategoryViewModel.TriggerPulseSourceVM.AttachMethodUp(() => triggerOptionsPanelChannelCategoryViewModel.TriggerPulseSourceVM.IsVisible, OnTriggerPulseSourceVisibilityChanged));
		this.disposables.Add(triggerOptionsPanelChannelCategoryViewModel.TriggerDirectionVM.AttachMethodUp(() => triggerOptionsPanelChannelCategoryViewModel.TriggerDirectionVM.IsVisible, OnTriggerDirectionVisibilityChanged));

		this.disposables.Add(triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold1VM.AttachMethodUp(() => triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold1VM.IsVisible, OnTriggerThreshold1VisibilityChanged));
		this.disposables.Add(triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold2VM.AttachMethodUp(() => triggerOptionsPanelChannelCategoryViewModel.TriggerThreshold2VM.IsVisible, OnTriggerThreshold2VisibilityChanged));

		this.disposables.Add(triggerOptionsPanelChannelCategoryViewModel.TriggerHysteresisVM.AttachMethodUp(() => triggerOptionsPanelChannelCategoryViewModel.TriggerHysteresisVM.IsVisible, OnTriggerHysteresisVisibilityChanged));
	}

	/// <summary>
	/// Method that handles the threshold 2VM visibility event.
	/// Handles the displaying of a spacer if needed.
	/// </summary>
	private void UpdateThresholdLayout(bool isVisible)
	{
		// Example: threshold 2 is hidden, then shown again. On hide, threshold 2 leaves
		// thresholdsBox and hysteresis moves from hysteresisBox to the end of thresholdsBox. On
		// show, hysteresis is removed from thresholdsBox, threshold 2 is packed back at the end,
		// and hysteresis returns to hysteresisBox.
		if (isVisible)
		{
			// A widget can have only one parent, so each widget is moved only when it is not
			// already in the box it belongs to.
			if (this.triggerHysteresisWidget!.Parent == this.thresholdsBox)
			{
				this.thresholdsBox!.Remove(this.triggerHysteresisWidget!);
			}
			if (this.triggerThreshold2Widget!.Parent == null)
			{
				this.thresholdsBox!.PackEnd(this.triggerThreshold2Widget!, false, false, 0);
			}
			this.triggerThreshold2Widget!.ShowAll();

			if (this.triggerHysteresisWidget!.Parent == null)
			{
				this.hysteresisBox!.PackStart(this.triggerHysteresisWidget!, false, false, 0);
			}

			// The hysteresis row is shown only if the hysteresis widget itself is visible, so a
			// hidden hysteresis leaves no empty row.
			SetVisible(this.hysteresisBox!, this.triggerHysteresisWidget!.Visible);
		}
		else
		{
			// Threshold 2 is taken out so that hysteresis can take its place at the end of
			// thresholdsBox.
			if (this.triggerThreshold2Widget!.Parent == this.thresholdsBox)
			{
				this.thresholdsBox!.Remove(this.triggerThreshold2Widget!);
			}

			if (this.triggerHysteresisWidget!.Parent == this.hysteresisBox)
			{
				this.hysteresisBox!.Remove(this.triggerHysteresisWidget!);
			}
			if (this.triggerHysteresisWidget!.Parent == null)
			{
				this.thresholdsBox!.PackEnd(this.triggerHysteresisWidget!, false, false, 0);
			}

			// The hysteresis row is now empty, so it is hidden whatever the hysteresis widget's
			// own visibility.
			SetVisible(this.hysteresisBox!, false);

			// After the move, a hysteresis widget that is still visible is shown again together
			// with its children.
			if (this.triggerHysteresisWidget!.Visible)
			{
				this.triggerHysteresisWidget!.ShowAll();
			}
		}
	}

	/// <summary>
	/// Method that handles the Visibility event.
	/// </summary>
	private void OnVisibilityChanged(bool isVisible)
	{
		// Toggles only this panel; the children keep their own Visible and NoShowAll state.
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
	/// Method that handles the triggerAnalogSourceViewModel visibility event.
	/// </summary>
	private void OnTriggerAnalogSourceVisibilityChanged(bool isVisible)
	{
		// The analog and pulse sources share one slot; each follows its own view model, so both
		// can be hidden.
		SetVisible(this.triggerAnalogSourceWidget!, isVisible);
	}

	/// <summary>
	/// Method that handles the triggerPulseSourceViewModel visibility event.
	/// </summary>
	private void OnTriggerPulseSourceVisibilityChanged(bool isVisible)
	{
		SetVisible(this.triggerPulseSourceWidget!, isVisible);
	}

	/// <summary>
	/// Method that handles the triggerDirectionViewModel visibility event.
	/// </summary>
	private void OnTriggerDirectionVisibilityChanged(bool isVisible)
	{
		SetVisible(this.triggerDirectionWidget!, isVisible);
	}

	/// <summary>
	/// Method that handles the triggerThreshold1ViewModel visibility event.
	/// </summary>
	private void OnTriggerThreshold1VisibilityChanged(bool isVisible)
	{
		SetVisible(this.triggerThreshold1Widget!, isVisible);
		// The thresholds row stays visible while either threshold is visible. With both thresholds
		// hidden the row is hidden, and so is hysteresis if it currently sits in that row.
		SetVisible(this.thresholdsBox!, this.triggerThreshold1Widget!.Visible || this.triggerThreshold2Widget!.Visible);
	}

	/// <summary>
	/// Method that handles the triggerThreshold2ViewModel visibility event.
	/// </summary>
	private void OnTriggerThreshold2VisibilityChanged(bool isVisible)
	{
		// Visibility is set first, so the row check after UpdateThresholdLayout reads threshold
		// 2's new Visible value.
		SetVisible(this.triggerThreshold2Widget!, isVisible);
		this.UpdateThresholdLayout(isVisible);
		SetVisible(this.thresholdsBox!, this.triggerThreshold1Widget!.Visible || this.triggerThreshold2Widget!.Visible);
	}

	/// <summary>
	/// Method that handles the triggerHysteresisViewModel visibility event.
	/// </summary>
	private void OnTriggerHysteresisVisibilityChanged(bool isVisible)
	{
		SetVisible(this.triggerHysteresisWidget!, isVisible);
		// Its own row is shown again with it while hysteresis sits there.
		if (this.triggerHysteresisWidget!.Parent == this.hysteresisBox)
		{
			SetVisible(this.hysteresisBox!, isVisible);
		}
	}

	/// <summary>
	/// Shows (with its children) or hides a widget, and keeps the options panel's ShowAll from
	/// showing a hidden one.
	/// </summary>
	private static void SetVisible(Widget widget, bool isVisible)
	{
		widget.NoShowAll = !isVisible;
		if (isVisible)
		{
			widget.ShowAll();
		}
		else
		{
			widget.Hide();
		}
	}

	#endregion
}
