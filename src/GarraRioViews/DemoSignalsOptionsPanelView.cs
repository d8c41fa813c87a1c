/*
 * Builds the demo-signals options panel as a one-column grid that holds, in order, the views for
 * channel selection, wave type, frequency, amplitude, offset and rotational speed. Each child view
 * comes from the view locator, gets the same margins and goes into the next free row. The panel
 * colour follows the view model's SelectedChannelColour, and the title is localized from TitleKey.
 */
using Gtk;
using GarraRio.GTK.Controls.Themed;
using Velbebex.Interfaces;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.OptionsPanel;
using System.Reactive.Disposables;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace GarraRioViews;

internal sealed class DemoSignalsOptionsPanelView : OptionsPanelViewBase<DemoSignalsOptionsPanelViewModel>
{
    #region Constants

    private const string TitleKey = "DemoSignals.Title";

    #endregion

    #region Fields

    private readonly DemoSignalsOptionsPanelViewModel _demoSignalsOptionsPanelViewModel;

    private readonly IViewLocator _viewLocator;

    private Grid _grid;

    private readonly CompositeDisposable _disposable = new ();

    #endregion

    #region Constructors

    /// <summary>Public constructor for the DemoSignalsOptionsPanelView class.</summary>
    public DemoSignalsOptionsPanelView(DemoSignalsOptionsPanelViewModel viewModel)
        : base(viewModel, true)
    {
        _demoSignalsOptionsPanelViewModel = viewModel;

        _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        Initialise();

        _demoSignalsOptionsPanelViewModel.Invalidate();
    }

    #endregion

    #region Private Methods

    /// <summary>Initialises the child views.</summary>
    private void Initialise()
    {
        _disposable.Add(this.Localize(() => Title, TitleKey));
        _grid = new Grid();
        _disposable.Add(_grid);
        SetContent(_grid);
        // The order of these calls is the top-to-bottom order of the rows in the grid.
        AddTo(_demoSignalsOptionsPanelViewModel.ChannelSelectionViewModel);
        AddTo(_demoSignalsOptionsPanelViewModel.WaveTypeViewModel);
        AddTo(_demoSignalsOptionsPanelViewModel.FrequencyViewModel);
        AddTo(_demoSignalsOptionsPanelViewModel.AmplitudeViewModel);
        AddTo(_demoSignalsOptionsPanelViewModel.OffsetViewModel);
        AddTo(_demoSignalsOptionsPanelViewModel.RotationalSpeedViewModel);
        // PanelColor is kept in step with the view model's SelectedChannelColour.
        _disposable.Add(this.AttachPropertyUp(_demoSignalsOptionsPanelViewModel, () => PanelColor, () => _demoSignalsOptionsPanelViewModel.SelectedChannelColour));
    }

    /// <summary>
    /// If the locator returns something that is not a Widget, that view model is skipped and no row
    /// is added.
    /// </summary>
    private void AddTo(ViewModelBase viewModelBase)
    {
        if (_viewLocator.CreateView(viewModelBase) is Widget widget)
        {
            widget.MarginTop = 15;
            widget.MarginLeft = 9;
            widget.MarginRight = 9;
            AddTo(widget);
        }
    }

    private void AddTo(Widget widget)
    {
        _disposable.Add(widget);
        // The next row is the number of children already in the grid, so the first widget goes in
        // row 0 and the third in row 2. This holds because this method is the only code here that
        // attaches to _grid.
        var nextRow = _grid.Children.Length;
        _grid.Attach(widget, 0, nextRow, 1, 1);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion
}
