/*
 * Builds the sweep stop-frequency editor: a localized title above a plus/minus group that steps
 * through Previous and Next. The group hosts a calculator entry for StopFrequency in an event box,
 * which opens as a popup on a left-button release. The grid itself is centred vertically and does
 * not expand, while the group may grow horizontally. IsCalculatorEnabled drives
 * SetInteractiveState. All widgets, bindings and the CSS provider go into a CompositeDisposable
 * that is released in Dispose.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.SweepTab; 

public class SignalGeneratorSweepStopFrequencyView : Grid {
    private const string StopFrequencyLabelResourceId = "SigGen.StopFrequencyLabel";
    
    private readonly SignalGeneratorSweepStopFrequencyViewModel _signalGeneratorSweepStopFrequencyViewModel;
    private readonly CompositeDisposable _compositeDisposable = new();
    private PlusMinusGroup _plusMinusGroup;
    private CalculatorEntry<SignalGeneratorSweepStopFrequencyViewModel> _calculatorEntry;
    private Label _titleLabel;
    private EventBox _eventBox;
    
    public SignalGeneratorSweepStopFrequencyView(SignalGeneratorSweepStopFrequencyViewModel vm)
    {
        _signalGeneratorSweepStopFrequencyViewModel = vm;
        InitializeComponent();
        InitializeBindings();
        _signalGeneratorSweepStopFrequencyViewModel.Invalidate();
    }

    /// <summary>
    /// The grid holds only two children: the title in row 0 across three columns, and the group,
    /// which contains the event box, in row 1 across two.
    /// </summary>
    private void InitializeComponent()
    {
        Valign = Align.Center;
        Vexpand = false;
        Halign = Align.Start;
        Hexpand = false;
        
        _titleLabel = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15, 
            MarginBottom = 5
        };
        
        _calculatorEntry = new CalculatorEntry<SignalGeneratorSweepStopFrequencyViewModel>(_signalGeneratorSweepStopFrequencyViewModel,
            vm => vm.StopFrequency, vm => vm.Range, PositionType.Bottom, 3);
        _compositeDisposable.Add(_calculatorEntry);
        
        _eventBox = new EventBox
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Fill,
            Vexpand = true,
        };
        _eventBox.Add(_calculatorEntry);
        _eventBox.ButtonReleaseEvent += OnEventBoxButtonReleaseEvent;
        
        _plusMinusGroup = new PlusMinusGroup(_eventBox, _signalGeneratorSweepStopFrequencyViewModel.Previous,
            _signalGeneratorSweepStopFrequencyViewModel.Next, UpDownGroupDimensions.ButtonWidth, 11)

        {
            HeightRequest = 22,
            Halign = Align.Start,
            WidthRequest = 128,
            Hexpand = true
        };
        _compositeDisposable.Add(_plusMinusGroup);
        
        var cssProvider = new ThemedCssProvider();
        _compositeDisposable.Add(cssProvider);
        cssProvider.ThemeWidget(_titleLabel);
        _calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");

        Attach(_titleLabel, 0, 0, 3, 1);
        Attach(_plusMinusGroup, 0, 1, 2, 1);
    }
    
    private void InitializeBindings()
    {
        _compositeDisposable.Add(_titleLabel.Localize(StopFrequencyLabelResourceId));
        
        _compositeDisposable.Add(this.AttachMethodUp<bool>(_signalGeneratorSweepStopFrequencyViewModel, 
            () => _signalGeneratorSweepStopFrequencyViewModel.IsCalculatorEnabled, SetInteractiveState));
    }
    
    private void OnEventBoxButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
    {
        if (args.Event.Button == 1) // left click
        {
            _calculatorEntry.ShowPopup();
        }
    }
    
    private void SetInteractiveState(bool isCalculatorEnabled)
    {
        _calculatorEntry.Sensitive = isCalculatorEnabled;
        _plusMinusGroup.Sensitive = isCalculatorEnabled;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The click handler is detached before the composite releases the widgets.
            _eventBox.ButtonReleaseEvent -= OnEventBoxButtonReleaseEvent;
            _compositeDisposable.Dispose();
        }
        
        base.Dispose(disposing);
    }
}
