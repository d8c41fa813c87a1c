/*
 * Edits the number of cycles with a label over a calculator entry placed between minus and plus
 * buttons that call the view model's Previous and Next. The entry reads NumberOfCycles and its
 * Range from the view model. A left click on it opens the calculator popup. The grid's sensitivity
 * follows Available, and one dispose bag owns the controls, provider and bindings.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg.OptionsPanel.Standard;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Awg.OptionsPanel.Standard;

public class AwgNumberOfCyclesView : Grid
{
	private const string labelTextKey = "SigGen.AwgNumberOfCyclesLabel";

	private readonly CompositeDisposable _disposeBag = new CompositeDisposable();

	private readonly AwgNumberOfCyclesViewModel _viewModel;

	private PlusMinusGroup _minMaxGroup;

	private CalculatorEntry<AwgNumberOfCyclesViewModel> _numberOfCyclesEntry;

	private Label _label;

	private EventBox _numberOfCyclesEntryEventBox;

	public AwgNumberOfCyclesView(AwgNumberOfCyclesViewModel vm)
	{
		_viewModel = vm;
		InitializeViews();
		BindViews();
		_viewModel.Invalidate();
	}

	private void InitializeViews()
	{
		_label = new Label
		{
			Halign = Align.Start,
			HeightRequest = 15,
			MarginBottom = 5
		};
		// Selectors let the entry read the current NumberOfCycles and its allowed Range straight
		// from the view model.
		_numberOfCyclesEntry = new CalculatorEntry<AwgNumberOfCyclesViewModel>(_viewModel, (AwgNumberOfCyclesViewModel vm) => vm.NumberOfCycles, (AwgNumberOfCyclesViewModel vm) => vm.Range);
		_disposeBag.Add(_numberOfCyclesEntry);
		// The event box around the entry captures button releases, which open the calculator
		// popup.
		_numberOfCyclesEntryEventBox = new EventBox
		{
			Halign = Align.Fill,
			Hexpand = true,
			Valign = Align.Fill,
			Vexpand = true
		};
		_numberOfCyclesEntryEventBox.Add(_numberOfCyclesEntry);
		_numberOfCyclesEntryEventBox.ButtonReleaseEvent += _numberOfCyclesEntryEventBox_ButtonReleaseEvent;
		_minMaxGroup = new PlusMinusGroup(_numberOfCyclesEntryEventBox, _viewModel.Previous, _viewModel.Next, UpDownGroupDimensions.ButtonWidth)
		{
			HeightRequest = 22,
			Halign = Align.Start,
			WidthRequest = 87
		};
		_disposeBag.Add(_minMaxGroup);
		ThemedCssProvider themedCssProvider = new ThemedCssProvider();
		_disposeBag.Add(themedCssProvider);
		themedCssProvider.ThemeWidget(_label);
		_numberOfCyclesEntry.StyleContext.AddClass("velbebex_medium_font_size");
		// The label spans three columns and sits above the two-column control group.
		Attach(_label, 0, 0, 3, 1);
		Attach(_minMaxGroup, 0, 1, 2, 1);
	}

	private void BindViews()
	{
		_disposeBag.Add(_label.Localize("SigGen.AwgNumberOfCyclesLabel"));
		// Binding Sensitive on this grid to Available greys out the label, entry and buttons
		// together.
		_disposeBag.Add(this.AttachPropertyUp((ViewModelBase)_viewModel, () => Sensitive, () => _viewModel.Available));
	}

	private void _numberOfCyclesEntryEventBox_ButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
	{
		// Only the primary button, number 1, opens the popup.
		if (args.Event.Button == 1)
		{
			_numberOfCyclesEntry.ShowPopup();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The release handler is removed first, and then the bag disposes the entry, group and
			// bindings.
			_numberOfCyclesEntryEventBox.ButtonReleaseEvent -= _numberOfCyclesEntryEventBox_ButtonReleaseEvent;
			_disposeBag.Dispose();
		}
		base.Dispose(disposing);
	}
}
