/*
 * Lays out a localized heading and, below it, a grid of wave-shape tiles four per row. Each tile
 * is created through the view locator from the view model's WaveShapes. Every created tile is
 * owned by the dispose bag.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Awg.OptionsPanel.Standard;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Awg.OptionsPanel.Standard;

public class AwgWaveShapesView : Grid
{
	private readonly CompositeDisposable _disposeBag = new CompositeDisposable();

	private readonly AwgWaveShapesViewModel _viewModel;

	private readonly ThemedCssProvider _themedCssProvider;

	private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

	private Label _label;

	public AwgWaveShapesView(AwgWaveShapesViewModel vm)
	{
		_viewModel = vm;
		_themedCssProvider = new ThemedCssProvider();
		_disposeBag.Add(_themedCssProvider);
		InitializeViews();
		BindViews();
		_viewModel.Invalidate();
	}

	private void InitializeViews()
	{
		// Homogeneous columns give every tile the same width, while rows size to their own
		// content.
		base.ColumnHomogeneous = true;
		base.RowHomogeneous = false;
		base.ColumnSpacing = 5u;
		base.RowSpacing = 5u;
		_label = new Label
		{
			Halign = Align.Start
		};
		_themedCssProvider.ThemeWidget(_label);
		// The heading fills row 0 across all four columns, so tiles start at row 1.
		Attach(_label, 0, 0, 4, 1);
		// num counts only placed tiles, so an item whose located view is not a Widget leaves no
		// gap. For example, num 5 goes to column 5 % 4 = 1 and row 5 / 4 + 1 = 2.
		int num = 0;
		foreach (AwgWaveShapeItemViewModel waveShape in _viewModel.WaveShapes)
		{
			if (_viewLocator.CreateView(waveShape.GetType(), new object[1] { waveShape }) is Widget widget)
			{
				_disposeBag.Add(widget);
				Attach(widget, num % 4, num / 4 + 1, 1, 1);
				num++;
			}
		}
	}

	private void BindViews()
	{
		_disposeBag.Add(_label.Localize("SigGen.WaveShapeLabel"));
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_disposeBag.Dispose();
		}
		base.Dispose(disposing);
	}
}
