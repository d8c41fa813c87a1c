/*
 * Builds the amplitude editor: a localized title above a plus/minus group whose buttons call the
 * view model's Previous and Next, with a calculator entry inside an event box hosted in that
 * group. Releasing the left button over the entry opens its calculator popup. Bindings tie the
 * view's visibility to Available and the group's sensitivity to IsCalculatorEnabled. Every widget,
 * binding and CSS provider goes into one CompositeDisposable that is released in Dispose.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.BasicTab; 

public class SignalGeneratorAmplitudeView : Grid 
{
    private const string AmplitudeLabelResourceId = "SigGen.AmplitudeLabel";
    
    private readonly SignalGeneratorAmplitudeViewModel _signalGeneratorAmplitudeViewModel;
    private readonly CompositeDisposable _compositeDisposable = new();
    private PlusMinusGroup _plusMinusGroup;
    private CalculatorEntry<SignalGeneratorAmplitudeViewModel> _calculatorEntry;
    private Label _titleLabel;
    private EventBox _eventBox; 
    
    public SignalGeneratorAmplitudeView(SignalGeneratorAmplitudeViewModel vm)
    {
        _signalGeneratorAmplitudeViewModel = vm;
        // InitializeBindings uses _titleLabel and _plusMinusGroup, so it must run after
        // InitializeComponent. Invalidate runs once the bindings exist.
        InitializeComponent();
        InitializeBindings();
        _signalGeneratorAmplitudeViewModel.Invalidate();
    }
    
    /// <summary>
    /// The event box goes into the PlusMinusGroup, not into this grid. The grid holds only the
    /// title (row 0, three columns) and the group (row 1, two columns).
    /// </summary>
    private void InitializeComponent()
    {
        _titleLabel = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15, 
            MarginBottom = 5
        };
           
        _calculatorEntry = new CalculatorEntry<SignalGeneratorAmplitudeViewModel>(_signalGeneratorAmplitudeViewModel, 
            vm => vm.Amplitude, vm => vm.Range, PositionType.Bottom, 3);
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
      
        _plusMinusGroup = new PlusMinusGroup(_eventBox, _signalGeneratorAmplitudeViewModel.Previous, 
            _signalGeneratorAmplitudeViewModel.Next, UpDownGroupDimensions.ButtonWidth, 11)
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
        _compositeDisposable.Add(_titleLabel.Localize(AmplitudeLabelResourceId));

        _compositeDisposable.Add(this.AttachPropertyUp(_signalGeneratorAmplitudeViewModel, 
            () => Visible, 
            () => _signalGeneratorAmplitudeViewModel.Available));
        
        _compositeDisposable.Add(_plusMinusGroup.AttachPropertyUp(_signalGeneratorAmplitudeViewModel,
            () => Sensitive, 
            () => _signalGeneratorAmplitudeViewModel.IsCalculatorEnabled));
    }
    
    private void OnEventBoxButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
    {
        if (args.Event.Button == 1) // left click
        {
            _calculatorEntry.ShowPopup();
        }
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
