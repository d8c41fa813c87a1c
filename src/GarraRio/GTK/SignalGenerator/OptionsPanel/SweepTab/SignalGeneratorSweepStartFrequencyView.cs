/*
 * Builds the sweep start-frequency editor: a localized title above a plus/minus group that steps
 * through the view model's Previous and Next. The group hosts a calculator entry for
 * StartFrequency inside an event box. A left-button release on the entry opens the calculator
 * popup. One binding feeds IsCalculatorEnabled into SetInteractiveState. Widgets, bindings and the
 * CSS provider are all held in a CompositeDisposable that is released in Dispose.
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

public class SignalGeneratorSweepStartFrequencyView : Grid {
    private const string StartFrequencyLabelResourceId = "SigGen.StartFrequencyLabel";
    
    private readonly SignalGeneratorSweepStartFrequencyViewModel _signalGeneratorSweepStartFrequencyViewModel;
    private readonly CompositeDisposable _compositeDisposable = new();
    private PlusMinusGroup _plusMinusGroup;
    private CalculatorEntry<SignalGeneratorSweepStartFrequencyViewModel> _calculatorEntry;
    private Label _titleLabel;
    private EventBox _eventBox;
    
    public SignalGeneratorSweepStartFrequencyView(SignalGeneratorSweepStartFrequencyViewModel vm)
    {
        _signalGeneratorSweepStartFrequencyViewModel = vm;
        // InitializeComponent must come first because the binding's callback touches
        // _calculatorEntry and _plusMinusGroup. Invalidate follows once the binding exists.
        InitializeComponent();
        InitializeBindings();
        _signalGeneratorSweepStartFrequencyViewModel.Invalidate();
    }

    private void InitializeComponent()
    {
        _titleLabel = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5
        };
        
        _calculatorEntry = new CalculatorEntry<SignalGeneratorSweepStartFrequencyViewModel>(_signalGeneratorSweepStartFrequencyViewModel,
            vm => vm.StartFrequency, vm => vm.Range, PositionType.Bottom, 3);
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
        
        _plusMinusGroup = new PlusMinusGroup(_eventBox, _signalGeneratorSweepStartFrequencyViewModel.Previous,
            _signalGeneratorSweepStartFrequencyViewModel.Next, UpDownGroupDimensions.ButtonWidth, 11)
        {
            HeightRequest = 22,
            Halign = Align.Start,
            WidthRequest = 128
        };
        _compositeDisposable.Add(_plusMinusGroup);

        ThemedCssProvider cssProvider = new();
        _compositeDisposable.Add(cssProvider);
        cssProvider.ThemeWidget(_titleLabel);
        _calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");

        Attach(_titleLabel, 0, 0, 3, 1);
        Attach(_plusMinusGroup, 0, 1, 2, 1);
    }
    
    private void InitializeBindings()
    {
        _compositeDisposable.Add(_titleLabel.Localize(StartFrequencyLabelResourceId));

        _compositeDisposable.Add(this.AttachMethodUp<bool>(_signalGeneratorSweepStartFrequencyViewModel, 
            () => _signalGeneratorSweepStartFrequencyViewModel.IsCalculatorEnabled, SetInteractiveState));
    }
    
    private void OnEventBoxButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
    {
        if (args.Event.Button == 1) // left click
        {
            _calculatorEntry.ShowPopup();
        }
    }

    /// <summary>
    /// The entry and the group are switched together, so a disabled calculator also blocks stepping
    /// with the plus/minus buttons.
    /// </summary>
    private void SetInteractiveState(bool isCalculatorEnabled)
    {
        _calculatorEntry.Sensitive = isCalculatorEnabled;
        _plusMinusGroup.Sensitive = isCalculatorEnabled;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _eventBox.ButtonReleaseEvent -= OnEventBoxButtonReleaseEvent;
            _compositeDisposable.Dispose();
        }
        
        base.Dispose(disposing);
    }
}
