/*
 * Builds the signal generator's basic tab as a single-column stack. An optional demo-mode notice
 * comes first, then six child views, one for each sub-view-model. The IViewLocator resolved from
 * the IoC container creates these views. Each widget lands in the row after the last attached
 * widget, so rows stay contiguous whether or not the notice or any child view is present. All
 * created widgets, bindings and CSS providers are collected in one CompositeDisposable that is
 * released in Dispose.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.BasicTab; 

public class SignalGeneratorBasicTabView : Grid {
    private readonly SignalGeneratorBasicTabViewModel _signalGeneratorBasicTabViewModel;
    private readonly IViewLocator _viewLocatorService;
    private readonly CompositeDisposable _compositeDisposable = new();

    public SignalGeneratorBasicTabView(SignalGeneratorBasicTabViewModel viewModel)
    {
        _signalGeneratorBasicTabViewModel = viewModel;
        _viewLocatorService = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        InitializeComponent();
        _signalGeneratorBasicTabViewModel.Invalidate();
    }

    private void InitializeComponent() 
    {
        MarginLeft = 9;
        MarginBottom = 10;
        
        if (_signalGeneratorBasicTabViewModel.IsDemoMode)
        {
            ShowDemoModeMessage();
        }
        
        AddViewModelToGrid(_signalGeneratorBasicTabViewModel.SignalGeneratorEnabledViewModel);
        AddViewModelToGrid(_signalGeneratorBasicTabViewModel.SignalGeneratorWaveTypeViewModel);
        AddViewModelToGrid(_signalGeneratorBasicTabViewModel.SignalGeneratorFrequencyViewModel);
        AddViewModelToGrid(_signalGeneratorBasicTabViewModel.SignalGeneratorAmplitudeViewModel);
        AddViewModelToGrid(_signalGeneratorBasicTabViewModel.SignalGeneratorOffsetViewModel);
        AddViewModelToGrid(_signalGeneratorBasicTabViewModel.SignalGeneratorFilterEnabledViewModel);
    }
    
    private void AddViewModelToGrid(ViewModelBase viewModel)
    {
        // A view model that the locator can't turn into a Widget is skipped and takes no row.
        if (_viewLocatorService.CreateView(viewModel) is not Widget view)
        {
            return;
        }
        
        view.MarginTop = 15;
        _compositeDisposable.Add(view);
        
        // Children.Length counts the widgets already attached, which gives the next free row. Take
        // the case where every view is created. In demo mode the notice sits in row 0, so the
        // enabled view gets row 1 and the filter view row 6. Otherwise they take rows 0 and 5.
        var position = Children.Length;
        Attach(view, 0, position, 1, 1);
    }

    private void ShowDemoModeMessage()
    {
        Label messageLabel = new Label
        {
            LineWrap = true,
            LineWrapMode = Pango.WrapMode.Word,
            Xalign = 0,
            Halign = Align.Start,
            HeightRequest = 15, 
            MarginBottom = 5
        };

        ThemedCssProvider cssProvider = new();
        _compositeDisposable.Add(cssProvider);
        cssProvider.ThemeWidget(messageLabel);
        
        _compositeDisposable.Add(messageLabel.Localize("CommonTerms.NotAvailableInDemoModeMessage"));
        messageLabel.Visible = true;

        _compositeDisposable.Add(messageLabel);
        
        var helpButton = new ContextHelpButton(null, "IconsImages.General_InfoButton_alpha_40x40", "")
        {
            Halign = Align.Start,
            Valign = Align.Center
        };
        _compositeDisposable.Add(helpButton);
        helpButton.UpdateMessageLabel("CommonTerms.ForMoreInformationMessage");
        helpButton.UpdateHyperlink(_signalGeneratorBasicTabViewModel.AwgHyperlinkId);
        helpButton.Visible = true;
        
        var infoMessageGrid = new Grid
        {
            ColumnSpacing = 5,
            RowSpacing = 0,
            MarginTop = 20
        };
        // The notice text goes in column 0 and the help button in column 1 of a single row, with
        // the grid's 5-pixel column spacing between them.
        infoMessageGrid.Attach(messageLabel, 0, 0, 1, 1);
        infoMessageGrid.Attach(helpButton, 1, 0, 1, 1);
        infoMessageGrid.Visible = true;
        
        _compositeDisposable.Add(infoMessageGrid);
        
        Attach(infoMessageGrid, 0, Children.Length, 1, 1);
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
