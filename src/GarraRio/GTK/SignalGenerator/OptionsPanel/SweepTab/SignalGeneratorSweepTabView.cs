/*
 * Builds the signal generator's sweep tab as a single-column stack. An optional demo-mode notice
 * comes first, then six sweep settings: mode, type, start and stop frequency, frequency increment
 * and increment time interval. The IViewLocator resolved from the IoC container turns each setting
 * into a widget. Rows are taken from the current child count, so they stay contiguous when the
 * notice or a view is absent. Every widget, binding and CSS provider is collected in one
 * CompositeDisposable that is released in Dispose.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.SweepTab; 

public class SignalGeneratorSweepTabView : Grid 
{
    private readonly SignalGeneratorSweepTabViewModel _signalGeneratorSweepTabViewModel;
    private readonly IViewLocator _viewLocatorService; 
    private readonly CompositeDisposable _compositeDisposable = new();

    public SignalGeneratorSweepTabView(SignalGeneratorSweepTabViewModel viewModel)
    {
        _signalGeneratorSweepTabViewModel = viewModel;
        _viewLocatorService = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        InitializeComponent();
        _signalGeneratorSweepTabViewModel.Invalidate();
    }

    /// <summary>
    /// The notice must be attached before the child views so that it takes row 0.
    /// </summary>
    private void InitializeComponent() 
    {
        MarginLeft = 9;
        MarginBottom = 10;
        
        if (_signalGeneratorSweepTabViewModel.IsDemoMode)
        {
            ShowDemoModeMessage();
        }
        
        AddViewModelToGrid(_signalGeneratorSweepTabViewModel.SignalGeneratorSweepModeViewModel);
        AddViewModelToGrid(_signalGeneratorSweepTabViewModel.SignalGeneratorSweepTypeViewModel);
        AddViewModelToGrid(_signalGeneratorSweepTabViewModel.SignalGeneratorSweepStartFrequencyViewModel);
        AddViewModelToGrid(_signalGeneratorSweepTabViewModel.SignalGeneratorSweepStopFrequencyViewModel);
        AddViewModelToGrid(_signalGeneratorSweepTabViewModel.SignalGeneratorSweepFrequencyIncrementViewModel);
        AddViewModelToGrid(_signalGeneratorSweepTabViewModel.SignalGeneratorSweepIncrementTimeIntervalViewModel);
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
        helpButton.UpdateHyperlink(_signalGeneratorSweepTabViewModel.AwgHyperlinkId);
        helpButton.Visible = true;
        
        var infoMessageGrid = new Grid
        {
            ColumnSpacing = 5,
            RowSpacing = 0,
            MarginTop = 20
        };
        infoMessageGrid.Attach(messageLabel, 0, 0, 1, 1);
        infoMessageGrid.Attach(helpButton, 1, 0, 1, 1);
        infoMessageGrid.Visible = true;
        
        _compositeDisposable.Add(infoMessageGrid);
        
        Attach(infoMessageGrid, 0, Children.Length, 1, 1);
    }
    
    private void AddViewModelToGrid(ViewModelBase viewModel)
    {
        // View models whose view is not a Widget are skipped and take no row.
        if (_viewLocatorService.CreateView(viewModel) is not Widget view)
        {
            return;
        }
        
        view.MarginTop = 15;
        _compositeDisposable.Add(view);
        
        // This is the next free row. With the notice shown and every view created, the sweep mode
        // view gets row 1 and the increment time interval view gets row 6.
        var position = Children.Length;
        Attach(view, 0, position, 1, 1);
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
