using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.Services.Engineering;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;
using Gtk;
// ReSharper disable ConvertToLocalFunction

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger;

/// <summary>
/// Logic trigger hysteresis view.
/// </summary>
public class LogicTriggerHysteresisView : Grid
{
	/// <summary>
	/// View model.
	/// </summary>
	private readonly LogicTriggerHysteresisViewModel _vm;

	/// <summary>
	/// Holds lifetime of this view.
	/// </summary>
	private readonly CompositeDisposable _viewLifecycle = [];

	/// <summary>
	/// Plus minus group.
	/// </summary>
	private PlusMinusGroup _hysteresisPlusMinusGroup;

	/// <summary>
	/// Hysteresis label.
	/// </summary>
	private Label _hysteresisLabel;

	/// <summary>
	/// Hysteresis entry.
	/// </summary>
	private CalculatorEntry<LogicTriggerHysteresisViewModel> _hysteresisEntry;

	#region Constructor

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="vm">View model.</param>
	public LogicTriggerHysteresisView(LogicTriggerHysteresisViewModel vm)
	{
		// The lifecycle is created by its field initialiser, so it already exists before
		// CreateViews adds to it.
		_vm = vm;
		CreateViews();
		BindViewModel();
		_vm.Invalidate();
	}

	#endregion

	#region Private

	/// <summary>
	/// Create views.
	/// </summary>
	private void CreateViews()
	{
		_hysteresisLabel = new Label
		{
			Halign = Align.Start,
			HeightRequest = 15,
			MarginBottom = 5
		};
		// The entry edits Hysteresis within Range. Its popup opens below the entry.
		_hysteresisEntry = new CalculatorEntry<LogicTriggerHysteresisViewModel>(_vm,
			vm => vm.Hysteresis, vm => vm.Range, PositionType.Bottom, 3, false, null,
			default(CalculatorCommitModel));
		_viewLifecycle.Add(_hysteresisEntry);
		// The entry is wrapped in an event box so that a click on it can be caught and used to
		// open the calculator popup.
		EventBox eventBox = new();
		eventBox.Add(_hysteresisEntry);
		eventBox.ButtonReleaseEvent += OnButtonReleaseEvent;
		// The handler is detached when the lifecycle is disposed, so the event box does not
		// reference this view after disposal.
		_viewLifecycle.AddDisposeAction(() => eventBox.ButtonReleaseEvent -= OnButtonReleaseEvent);
		// The plus and minus buttons step the value through the view model's PreviousHysteresis
		// and NextHysteresis around the wrapped entry.
		_hysteresisPlusMinusGroup = new PlusMinusGroup(eventBox, _vm.PreviousHysteresis, _vm.NextHysteresis,
			UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
		{
			HeightRequest = 22,
			Halign = Align.Fill,
			Hexpand = true
		};
		_viewLifecycle.Add(_hysteresisPlusMinusGroup);
		// Styling runs here, after the label exists and before it is attached.
		StyleWidget();
		Attach(_hysteresisLabel, 0, 0, 1, 1);
		Attach(_hysteresisPlusMinusGroup, 0, 1, 1, 1);
	}

	/// <summary>
	/// Style widgets.
	/// </summary>
	private void StyleWidget()
	{
		ThemedCssProvider cssProvider = new();
		cssProvider.ThemeWidget(_hysteresisLabel);
		_viewLifecycle.Add(cssProvider);
	}

	/// <summary>
	/// Callback on button released event.
	/// </summary>
	/// <param name="o">Sender.</param>
	/// <param name="args">Event data.</param>
	private void OnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
	{
		// Only the primary button (1) opens the popup. Other buttons do nothing.
		if (args.Event.Button == 1u)
		{
			_hysteresisEntry.ShowPopup();
		}
	}

	/// <summary>
	/// Bind view model to view.
	/// </summary>
	private void BindViewModel()
	{
		_viewLifecycle.Add(_hysteresisLabel.Localize("Triggers.LogicHysteresis"));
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
