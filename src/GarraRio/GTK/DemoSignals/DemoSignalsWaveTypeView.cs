/*
 * Lets the user pick the demo signal's wave type: the current type appears as an icon with a
 * caption beside a change-type button and an optional custom-type button. Releasing the change
 * button rebuilds a popover grid holding one choice view per available wave type, each created
 * through the view locator. When the view model's current wave type changes, the icon is rebuilt
 * and the popover hidden. Long-lived widgets and subscriptions sit in _disposable, while the
 * popover's choice views sit in _choiceDisposable so each rebuild can drop the previous set.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.Common.DalDefinitions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DemoSignals;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static System.Linq.Expressions.Expression;
using Button=Gtk.Button;

namespace GarraRio.GTK.DemoSignals;

public class DemoSignalsWaveTypeView:Gtk.Grid
{
	const string ERef="SigGen.SignalType";
	const string ChangeTypeRef="SigGen.ChangeType";
	const string CustomTypeRef="SigGen.CustomType";
	private readonly DemoSignalsWaveTypeViewModel _vm;
	private readonly IViewLocator _viewLocator=VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
	readonly CompositeDisposable _disposable=new();
	/// <summary>
	/// Holds only the choice views of the current popover contents; cleared on every rebuild.
	/// </summary>
	private readonly CompositeDisposable _choiceDisposable=new();
	private readonly ThemedCssProvider _fontThemeProvider;
	private FixedButton _button;
	private VBox _currentVbox;
	private VBox _buttonsVbox;
	private ThemedPopover _popover;
	private Grid _popoverGrid;

	private const string _popoverCssTemplate=
		"""

		.demo_wave_popover_grid {
		  padding: 4px;
		}

		""";

	public DemoSignalsWaveTypeView(DemoSignalsWaveTypeViewModel vm)
	{
		_vm=vm;
		_fontThemeProvider=new ThemedCssProvider();
		_disposable.Add(_fontThemeProvider);
		BuildControls();
		_vm.Invalidate();
	}

	private void BuildControls()
	{
		Hexpand=true;
		Halign=Align.Fill;

		var label=new Label { Halign=Align.Start,Hexpand=true,Valign=Align.End, HeightRequest = 15};
		_disposable.Add(label.Localize(ERef));

		_fontThemeProvider.ThemeWidget(label);

		// CreateWidget must run before BuildPopup, because BuildPopup packs its buttons into
		// _buttonsVbox, which CreateWidget creates.
		var widget=CreateWidget();
		widget.MarginTop=5;
		this.Attach(label,0,0,1,1);
		this.Attach(widget,0,1,1,1);

		BuildPopup();
	}


	Widget CreateWidget()
	{
		_currentVbox=new VBox();

		_disposable.Add(this.AttachMethodUp<WaveType>(_vm,()=>_vm.CurrentWaveType,t=>
		{
			UpdateIcon();
		}));

		var iconBox=new FixedBox(true, true) { WidthRequest=60, MarginRight=5 };
		iconBox.Add(_currentVbox);

		_buttonsVbox=new VBox { Halign=Align.Start,Hexpand=true };

		CreateButtons();

		var retVal=new Grid();
		retVal.Attach(iconBox,0,0,1,1);
		retVal.Attach(_buttonsVbox,1,0,2,1);// left, top, width, height

		return retVal;

	}

	/// <summary>
	/// Replaces the contents of _currentVbox: old children are removed and disposed, then a fresh
	/// icon and a wrapped, centred caption are packed in and shown.
	/// </summary>
	void CreateButtons()
	{
		foreach (var w in _currentVbox.Children)
		{
			_currentVbox.Remove(w);
			w.Dispose();
		}

		var icon=new ThemedImage(_vm.ImageResourceId,54,34);
		_disposable.Add(icon);

		var label=new Label { Halign=Align.Center,Hexpand=false,Valign=Align.End,Vexpand=false,Wrap=true,LineWrap=true,Justify=Justification.Center};
		_disposable.Add(label.Localize(_vm.TitleResourceId));

		_fontThemeProvider.ThemeWidget(label);
		_fontThemeProvider.ThemeWidget(label,"velbebex_small_font_size",false);

		_currentVbox.PackStart(icon,false,false,0);
		_currentVbox.PackStart(label,false,false,0);
		_currentVbox.ShowAll();
	}

	void BuildPopup()
	{

		_button=new FixedButton(string.Empty, false, true)
		{
			Hexpand=true,
			Halign=Align.Start,
			HeightRequest=22
		};

		_button.ButtonReleaseEvent+=ButtonOnButtonReleaseEvent;
		_disposable.Add(_button);
		_disposable.Add(Disposable.Create(()=>
		{
			_button.ButtonReleaseEvent-=ButtonOnButtonReleaseEvent;
		}));

		_disposable.Add(_button.Localize(ChangeTypeRef));

		var customButton=new FixedButton(string.Empty, false, true)
		{
			Hexpand=true,
			Halign=Align.Start,
			MarginTop=5,
			HeightRequest=22
		};


		_disposable.Add(customButton);
		_disposable.Add(customButton.AttachObserver(_vm.ShowAwgCommand));
		_disposable.Add(customButton.Localize(CustomTypeRef));
		// The custom-type button is shown only while the view model's AwgAvailable is true.
		_disposable.Add(_vm.AttachMethodUp(()=>_vm.AwgAvailable,visible=>{customButton.Visible=visible;}));

		_buttonsVbox.PackStart(_button,false,false,0);
		_buttonsVbox.PackStart(customButton,false,false,0);


		_popoverGrid=new Grid { ColumnHomogeneous=true,RowHomogeneous=true };
		// The popover is anchored to the change-type button and opens below it; its content grid
		// is filled only when it is about to be shown.
		_popover=new ThemedPopover(_button)
		{
			Position=PositionType.Bottom,
			Child=_popoverGrid
		};

		_disposable.Add(_popover);

		ApplyPopupStyling();
	}
	private void ApplyPopupStyling()
	{
		var variableSubstitutionEngine=new VariableSubstitutionEngine();
		// The "disabled" variable gets one mapping tied to GTK 3.18 and one with no version.
		variableSubstitutionEngine.Define("disabled",new List<VariableMapping>()
					{
						new(new GtkVersion(3,18),"insensitive"),
						new(null,"disabled")
					});
		var themedCssProvider=new ThemeCssProvider(_popoverCssTemplate,variableSubstitutionEngine);
		_disposable.Add(themedCssProvider);

		themedCssProvider.ThemeWidget(_popoverGrid,"demo_wave_popover_grid",false);
	}

	void BuildPopupGrid()
	{
		foreach (var w in _popoverGrid.Children)
		{
			_popoverGrid.Remove(w);
			w?.Dispose();
		}
		// Clearing disposes the choice views from the previous opening before new ones are
		// created.
		_choiceDisposable.Clear();

		var grid=CreatePopup();
		_popoverGrid.Attach(grid,0,0,1,1);// left, top, width, height
		_popover.ShowAll();
	}

	Widget CreatePopup()
	{
		var retVal=new Grid
		{
			Halign=Align.Fill,Hexpand=true,
			Valign=Align.Start,Vexpand=false,
			ColumnHomogeneous=true,RowHomogeneous=true,
			MarginTop=9,MarginBottom=10,MarginLeft=10,MarginRight=10
		};

		var count=0;
		foreach (var choice in _vm.AvailableWaveTypes)
		{
			var widget=CreateButton(choice);
			// Choices are laid out four per row: the sixth choice (count 5) lands in column 5%4=1
			// of row 5/4=1.
			retVal.Attach(widget,count%4,count/4,1,1);// left, top, width, height
			count++;
		}

		return retVal;
	}

	Widget CreateButton(DemoSignalsWaveTypeChoiceViewModel vm)
	{
		var viewTypeResponse=_viewLocator.CreateView(vm) as Widget;
		// Each created choice view goes into the choice disposable, which is released whenever
		// the grid is rebuilt or this view is disposed.
		_choiceDisposable.Add(viewTypeResponse);
		var retVal=new FixedBox(true,true);
		retVal.Add(viewTypeResponse);
		// When the located view is not a Widget the cast yields null and the box falls back to
		// 64×64.
		retVal.WidthRequest=viewTypeResponse?.WidthRequest ?? 64;
		retVal.HeightRequest=viewTypeResponse?.HeightRequest ?? 64;
		return retVal;
	}

	void UpdateIcon()
	{
		CreateButtons();
		HidePopup();
	}

	void ShowPopup()
	{
		BuildPopupGrid();
	}

	void HidePopup()
	{
		_popover.Hide();
	}

	private void ButtonOnButtonReleaseEvent(object o,ButtonReleaseEventArgs args)
	{
		// Every release rebuilds the grid, so AvailableWaveTypes is read afresh each time the
		// popover opens.
		ShowPopup();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The popover is hidden before the choice views and the remaining widgets are
			// disposed.
			HidePopup();
			_choiceDisposable.Dispose();
			_disposable.Dispose();
		}

		base.Dispose(disposing);
	}


}
