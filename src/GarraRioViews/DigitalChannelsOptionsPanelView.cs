/*
 * Builds the digital-channels options panel for one port. The title is set once from the port
 * name, and a two-column grid holds the digital pins view across the top, the threshold view and
 * an optional hysteresis view side by side, and the display-size view across the bottom. Below a
 * themed divider sits the create-digital-group view. The grid box and that lower box are handed
 * together to a SliderLayout, which becomes the panel content. Child views come from a view
 * locator shared by all instances, and each view created through it is collected for disposal with
 * the panel.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.MVVM.IoC;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews;

internal sealed class DigitalChannelsOptionsPanelView : OptionsPanelViewBase<DigitalChannelsOptionsPanelViewModel>
{
    private readonly DigitalChannelsOptionsPanelViewModel _viewModel;

    private readonly CompositeDisposable _disposable = new ();

    /// <summary>Public constructor for the DigitalChannelsOptionsPanelView class.</summary>
    public DigitalChannelsOptionsPanelView(DigitalChannelsOptionsPanelViewModel viewModel)
        : base(viewModel, false)
    {
        _viewModel = viewModel;

        Initialise();

        _viewModel.Invalidate();
    }

    #region Methods

    private void Initialise()
    {
        // Assigned once here; later changes to PortName are not bound to the title.
        Title = _viewModel.PortName;

        Grid grid = new Grid
        {
            Hexpand = true,
            Halign = Align.Fill,
            ColumnHomogeneous = true,
            MarginLeft = 10,
            MarginRight = 10,
            MarginTop = 10,
            WidthRequest = 182,
        };

        // The pins view is attached only when it is a DigitalPinsView, and it spans both columns
        // of row 0.
        if (_viewLocator.CreateView(_viewModel.DigitalPinsViewModel.GetType(), _viewModel.DigitalPinsViewModel) is GarraRio.GTK.DigitalChannels.DigitalPins.DigitalPinsView digitalPinsOptionsPanelView)
        {
            _disposable.Add(digitalPinsOptionsPanelView);
            grid.Attach(digitalPinsOptionsPanelView, 0, 0, 2, 1);
        }

        if (_viewLocator.CreateView(_viewModel.ThresholdViewModel.GetType(), _viewModel.ThresholdViewModel) is Widget thresholdOptionsPanelView)
        {
            _disposable.Add(thresholdOptionsPanelView);
            // Margins of 3 on the inner edges of threshold and hysteresis leave a 6 pixel gap
            // between the two cells of row 1.
            thresholdOptionsPanelView.MarginRight = 3;
            grid.Attach(thresholdOptionsPanelView, 0, 1, 1, 1);
        }

        // When HysteresisViewModel is null, column 1 of row 1 stays empty; because
        // ColumnHomogeneous is set, the threshold view still keeps only half the width.
        if (_viewModel.HysteresisViewModel != null)
        {
            if (_viewLocator.CreateView(_viewModel.HysteresisViewModel.GetType(), _viewModel.HysteresisViewModel) is Widget hysteresisOptionsPanelView)
            {
                _disposable.Add(hysteresisOptionsPanelView);
                hysteresisOptionsPanelView.MarginLeft = 3;
                grid.Attach(hysteresisOptionsPanelView, 1, 1, 1, 1);
            }
        }

        // The display-size view spans both columns of row 2.
        if (_viewLocator.CreateView(_viewModel.DigitalPortDisplaySizeViewModel.GetType(), _viewModel.DigitalPortDisplaySizeViewModel) is Widget displaySizeOptionsPanelView)
        {
            _disposable.Add(displaySizeOptionsPanelView);
            grid.Attach(displaySizeOptionsPanelView, 0, 2, 2, 1);
        }

        Box gridBox = new Box(Orientation.Horizontal, 0)
        {
            MarginTop = 10,
            MarginBottom = 10,
            Vexpand = false, 
            Valign = Align.Start, 
            Hexpand = true, 
            Halign = Align.Fill
        };

        gridBox.Add(grid);

        // Bottom area -- contains add group button + group expander buttons  
        VBox vBox = new VBox(false, 0)
        {
            Valign = Align.Fill,
            Halign = Align.Fill,
            Hexpand = true,
            MarginLeft = 10, 
            MarginRight = 10
        };

        // Unlike the grid views, this result is packed without a type check.
        Widget createDigitalGroupOptionsView = _viewLocator.CreateView(_viewModel.CreateDigitalGroupViewModel.GetType(), _viewModel.CreateDigitalGroupViewModel) as Widget;
        _disposable.Add(createDigitalGroupOptionsView);

        // The box has no height, so the only visible part of it is the top border that the divider
        // class adds.
        Box 
        separator = new Box(Orientation.Horizontal, 0)
        {
            Halign = Align.Fill, 
            Hexpand = true, 
            HeightRequest = 0, 
            MarginTop = 5, 
            MarginBottom = 5, 
            BorderWidth = 1
        };
        // A horizontal line separator
        vBox.PackStart(separator, false, false, 0);
        vBox.PackStart(createDigitalGroupOptionsView, false, false, 0);

        // The {{SeparatorColor}} placeholder in CSS is left for ThemeCssProvider to fill; the
        // provider is disposed once the class is applied.
        using (ThemeCssProvider cssLoader = new ThemeCssProvider(CSS))
        {
            cssLoader.ThemeWidget(separator, "divider");
        }
        
        SliderLayout view;
        // SliderLayout receives the grid area as its first part and the group area as its second.
        view = new SliderLayout(gridBox, vBox)
        {
            Hexpand = true,
            Halign = Align.Fill
        };
        _disposable.Add(view);

        // We need to add the rest of the group view to the scrolled window
        SetContent(view);

        ShowAll();
    }

    /// <summary>
    /// A static field is initialised once for the type, before the first constructor runs, so
    /// Initialise can use it even though it is declared further down.
    /// </summary>
    private static readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

    #endregion
    
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }

        base.Dispose(disposing);
    }

    private const string CSS =
        "\r\n      .divider {\r\n      border-top: 1px solid {{SeparatorColor}};\r\n    }";
}
