/*
 * Shows the sweep-type picker: a localized label above a grid of choice buttons, one for each
 * entry in AvailableSweepTypes, laid out three per row. Each choice view comes from the
 * IViewLocator and is wrapped in a FixedBox sized to the view's requested size. All views,
 * wrappers and subscriptions are released in Dispose.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.SweepTab;

public class SignalGeneratorSweepTypeView : Grid
{
    private const string ResourceIdSweepTypeLabel = "SigGen.SweepTypeLabel";
    
    private readonly SignalGeneratorSweepTypeViewModel _signalGeneratorSweepTypeViewModel;
    private readonly CompositeDisposable _compositeDisposable = new();
    private readonly IViewLocator _viewLocatorService = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    
    public SignalGeneratorSweepTypeView(SignalGeneratorSweepTypeViewModel vm) 
    {
        _signalGeneratorSweepTypeViewModel = vm;
        InitializeComponent();
        _signalGeneratorSweepTypeViewModel.Invalidate();
    }

    /// <summary>
    /// Cells are homogeneous. A choice's position comes from its index modulo 3 (column) and
    /// divided by 3 (row): the fifth choice, index 4, lands in column 1 of row 1.
    /// </summary>
    private void InitializeComponent()
    {
        var label = new Label
        {
            Halign = Align.Start,
            Hexpand = true,
            Valign = Align.End,
            HeightRequest = 15
        };

        _compositeDisposable.Add(label.Localize(ResourceIdSweepTypeLabel));

        ThemedCssProvider cssProvider = new();
        _compositeDisposable.Add(cssProvider);
        cssProvider.ThemeWidget(label);
        
        var grid = new Grid
        {
            Halign = Align.Start,
            Hexpand = false,
            Valign = Align.Start,
            Vexpand = false,
            ColumnHomogeneous = true,
            RowHomogeneous = true,
            MarginTop = 5
        };

        var index = 0;
        foreach (var viewModel in _signalGeneratorSweepTypeViewModel.AvailableSweepTypes)
        {
            var widget = CreateHostedViewWidgetWithSizeRequestedInParent(viewModel);
            grid.Attach(widget, index % 3, index / 3, 1, 1);
            index += 1;
        }

        Attach(label, 0, 0, 1, 1);
        Attach(grid, 0, 1, 1, 1);
    }
    
    private Widget CreateHostedViewWidgetWithSizeRequestedInParent(SignalGeneratorSweepTypeChoiceViewModel viewModel)
    {
        Widget view = _viewLocatorService.CreateView(viewModel) as Widget;
        _compositeDisposable.Add(view);
        
        var wrapper = new FixedBox(true, true);
        wrapper.Add(view);
        // The 64 fallback applies when the locator's result is not a Widget and the cast yields
        // null.
        wrapper.WidthRequest = view?.WidthRequest ?? 64;
        wrapper.HeightRequest = view?.HeightRequest ?? 64;
        
        _compositeDisposable.Add(wrapper);

        return wrapper;
    }
 
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _compositeDisposable.Dispose();
        }
        
        base.Dispose(disposing);
    }
}
