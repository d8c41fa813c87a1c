/*
 * Shows the demo signals' rotational-speed setting as a localized label above a calculator entry
 * framed by plus and minus buttons that run the view model's Previous and Next commands. The entry
 * sits inside an event box so a left-button release anywhere on it opens the calculator popup. The
 * whole grid is visible only while the view model reports it as available.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DemoSignals;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static System.Linq.Expressions.Expression;

namespace GarraRio.GTK.DemoSignals;

public class DemoSignalsRotationalSpeedView:Grid
{
	private PlusMinusGroup _plusMinusGroup;
	const string ERef="DemoSignals.RotationalSpeed";

	private CalculatorEntry<DemoSignalsRotationalSpeedViewModel> _calcEntry;
	private readonly DemoSignalsRotationalSpeedViewModel _vm;
	private Label _label;
	private EventBox _box;
	private readonly CompositeDisposable _disposable=new CompositeDisposable();

	public DemoSignalsRotationalSpeedView(DemoSignalsRotationalSpeedViewModel vm)
	{
		_vm=vm;

		BuildControls();
		BuildBindings();
		_vm.Invalidate();
	}

	private void BuildControls()
	{
		_label=new Label { Halign=Align.Start,HeightRequest=15, MarginBottom=5};

		// Binds the entry's value to RotationalSpeed, limited by Range.
		_calcEntry=new CalculatorEntry<DemoSignalsRotationalSpeedViewModel>(_vm,vm =>vm.RotationalSpeed,vm=>vm.Range,PositionType.Bottom,3,false);
		_disposable.Add(_calcEntry);

		_box=new EventBox { Halign=Align.Fill, Hexpand=true,Valign=Align.Fill,Vexpand=true };
		_box.Add(_calcEntry);

		_box.ButtonReleaseEvent+=BoxOnButtonReleaseEvent;

		_plusMinusGroup=new PlusMinusGroup(_box,_vm.Previous,_vm.Next,UpDownGroupDimensions.ButtonWidth,11, false,true);

		_plusMinusGroup.HeightRequest=22;
		_plusMinusGroup.Halign=Align.Start;
		_plusMinusGroup.WidthRequest=128;
		_disposable.Add(_plusMinusGroup);

		var themeProvider=new ThemedCssProvider();
		_disposable.Add(themeProvider);

		themeProvider.ThemeWidget(_label);
		_calcEntry.StyleContext.AddClass("velbebex_medium_font_size");

		// The label occupies row 0 across three columns; the plus/minus group sits on row 1 across
		// two.
		this.Attach(_label, 0,0,3,1);
		this.Attach(_plusMinusGroup,0,1,2,1);
	}

	private void BuildBindings()
	{
		_disposable.Add(_label.Localize(ERef));

		_disposable.Add(this.AttachPropertyUp(_vm,()=>Visible,()=>_vm.Available));
		_disposable.Add(_plusMinusGroup.AttachPropertyUp(_vm,()=>Sensitive,()=>_vm.IsCalculatorEnabled));
	}

	private void BoxOnButtonReleaseEvent(object o,ButtonReleaseEventArgs args)
	{
		// Button 1 is the primary mouse button; releases of other buttons are ignored.
		if(args.Event.Button==1)
		{
			_calcEntry.ShowPopup();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The handler is detached before the disposable releases the widgets it refers to.
			_box.ButtonReleaseEvent-=BoxOnButtonReleaseEvent;

			_disposable.Dispose();
		}

		base.Dispose(disposing);
	}

}
