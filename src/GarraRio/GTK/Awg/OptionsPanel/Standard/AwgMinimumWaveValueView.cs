/*
 * Edits the minimum wave value with a label above a calculator entry that sits between minus and
 * plus buttons wired to the view model's Previous and Next. The entry reads MinimumWaveValue and
 * Range from the view model. A left click on it opens its calculator popup. The whole grid is
 * greyed out whenever Available is false, and everything is released through one dispose bag.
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

public class AwgMinimumWaveValueView : Grid
{
	private const string labelTextKey = "SigGen.AwgMinimumWaveValueLabel";

	private readonly CompositeDisposable _disposeBag = new CompositeDisposable();

	private readonly AwgMinimumWaveValueViewModel _viewModel;

	private PlusMinusGroup _minMaxGroup;

	private CalculatorEntry<AwgMinimumWaveValueViewModel> _minimumWaveValueEntry;

	private Label _label;

	private EventBox _minimumWaveValueEntryEventBox;

	public AwgMinimumWaveValueView(AwgMinimumWaveValueViewModel vm)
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
		// Value and range are passed as selector lambdas, so the entry reads both from the view
		// model itself.
		_minimumWaveValueEntry = new CalculatorEntry<AwgMinimumWaveValueViewModel>(_viewModel, (AwgMinimumWaveValueViewModel vm) => vm.MinimumWaveValue, (AwgMinimumWaveValueViewModel vm) => vm.Range);
		_disposeBag.Add(_minimumWaveValueEntry);
		// The entry is wrapped in an event box so that the button-release events used to open the
		// popup can be caught.
		_minimumWaveValueEntryEventBox = new EventBox
		{
			Halign = Align.Fill,
			Hexpand = true,
			Valign = Align.Fill,
			Vexpand = true
		};
		_minimumWaveValueEntryEventBox.Add(_minimumWaveValueEntry);
		_minimumWaveValueEntryEventBox.ButtonReleaseEvent += _minimumWaveValueEntryEventBox_ButtonReleaseEvent;
		_minMaxGroup = new PlusMinusGroup(_minimumWaveValueEntryEventBox, _viewModel.Previous, _viewModel.Next, UpDownGroupDimensions.ButtonWidth)
		{
			HeightRequest = 22,
			Halign = Align.Start,
			WidthRequest = 87
		};
		_disposeBag.Add(_minMaxGroup);
		ThemedCssProvider themedCssProvider = new ThemedCssProvider();
		_disposeBag.Add(themedCssProvider);
		themedCssProvider.ThemeWidget(_label);
		_minimumWaveValueEntry.StyleContext.AddClass("velbebex_medium_font_size");
		// The label spans three columns over the control group, which spans two.
		Attach(_label, 0, 0, 3, 1);
		Attach(_minMaxGroup, 0, 1, 2, 1);
	}

	private void BindViews()
	{
		_disposeBag.Add(_label.Localize("SigGen.AwgMinimumWaveValueLabel"));
		// Sensitive on the whole grid, and so on all its children, follows Available.
		_disposeBag.Add(this.AttachPropertyUp((ViewModelBase)_viewModel, () => Sensitive, () => _viewModel.Available));
	}

	private void _minimumWaveValueEntryEventBox_ButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
	{
		// Only button 1, the primary button, opens the popup; releases of any other button are
		// ignored.
		if (args.Event.Button == 1)
		{
			_minimumWaveValueEntry.ShowPopup();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The handler is detached before the bag disposes the entry and the group.
			_minimumWaveValueEntryEventBox.ButtonReleaseEvent -= _minimumWaveValueEntryEventBox_ButtonReleaseEvent;
			_disposeBag.Dispose();
		}
		base.Dispose(disposing);
	}
}
