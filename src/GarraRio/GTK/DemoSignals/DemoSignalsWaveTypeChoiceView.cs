/*
 * Represents one selectable wave type as a single 64×64 rounded button showing the type's title
 * and image; clicking it runs the view model's Select command, and the button is released together
 * with the view.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DemoSignals;

namespace GarraRio.GTK.DemoSignals;

public class DemoSignalsWaveTypeChoiceView:Grid
{
	private readonly DemoSignalsWaveTypeChoiceViewModel _viewModel;
	ThemedImageLabelButton _button;
	readonly CompositeDisposable _disposable=new();
	public DemoSignalsWaveTypeChoiceView(DemoSignalsWaveTypeChoiceViewModel vm)
	{
		_viewModel=vm;
		
		BuildControls();
		BuildBindings();
		_viewModel.Invalidate();
	}

	private void BuildControls()
	{
		WidthRequest=64;
		HeightRequest=64;

		_button=new ThemedImageLabelButton(_viewModel.TitleResourceId,_viewModel.ImageResourceId, PositionType.Bottom, false, Dimensions.ImageButtonSize.Width, Dimensions.ImageButtonSize.Height, Align.Center, Align.Center, 5, 5, "smallFont")
		{
			IsSelected=_viewModel.IsSelected,
			Rounded=true,
			WidthRequest=64,
			HeightRequest=64,
			Hexpand=true,
			Halign=Align.Fill,
			Vexpand=true,
			Valign=Align.Fill
		};

		_disposable.Add(_button);

		Attach(_button,0,0,1,1);// left, top, width, height
	}

	void BuildBindings()
	{
		// The returned subscription is kept so disposing the view also detaches the button from
		// Select.
		_disposable.Add(_button.AttachObserver(_viewModel.Select));

	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_disposable.Dispose();
		}

		base.Dispose(disposing);
	}
}
