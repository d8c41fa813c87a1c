/*
 * Builds a maths channel range editor: a Max field stacked above a row that holds a Min field and
 * a reset-to-best-guess button, with each field a calculator entry bound to the view model's range
 * values. The constructor fixes the build order, so number formats exist before the entries that
 * take them, and widgets exist before styling and localization touch them. A click on the wrapper
 * around an entry opens that entry's calculator popup, and the reset button drives a view model
 * command. Validity flags from the view model swap CSS classes on both entries together. Widgets,
 * subscriptions and handler removals are gathered into two composite disposables that Dispose
 * releases.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Operations.MathsChannels;

namespace GarraRioViews;

/// <summary>
/// "Range" footer containing Min and Max fields and reset to best guess. 
/// </summary>
internal sealed class MathsChannelRangeEditor : VBox
{
    /// <summary>
    /// Width in pixels requested by both calculator entries; it is set in the constructor before
    /// InitializeFooter, so it is in place when either entry is built.
    /// </summary>
    private readonly int widthCalcEntry ;
    /// <summary>
    /// Owns the Min and Max column boxes, their labels and their calculator entries; Dispose
    /// releases it before _childDisposable.
    /// </summary>
    private readonly CompositeDisposable _footerDisposable ;
    /// <summary>
    /// Owns the horizontal row, the reset button and its text box, the theme provider, the
    /// localization and command subscriptions, and the actions that detach the two click handlers.
    /// </summary>
    private readonly CompositeDisposable _childDisposable ;
    private readonly MathsChannelRangeViewModel _viewModel ;

    private ThemeCssProvider _themeManager ;
    private Label _rangeMinLabel ;
    private CalculatorEntry<MathsChannelRangeViewModel> _rangeMinCalculator ;
    private EventBox _clickRangeMin ;
    private INumberFormatSiDecimalPlaces _siDecimalPlaces ;
    private INumberFormatSignificantFigures _sigFigures ;
    private Label _rangeMaxLabel ;
    private CalculatorEntry<MathsChannelRangeViewModel> _rangeMaxCalculator ;
    private EventBox _clickRangeMax ;
    private FixedButton _resetToBestGuessRangeButton ;
    private FixedSizedTextBox _resetToBestGuessTextBox ;

    /// <summary>
    /// Template passed to ThemeCssProvider in AssignStyling; the valid and invalid classes defined
    /// here are the ones IsRangeMinMaxValid swaps on the two entries.
    /// </summary>
    private const string CustomCss =
        @"
        .invalid {
          border-color: {{CalculatorTextBoxErrorColor}};
          border-style: solid;
          border-width: 1px;
          font-size: {{$mediumFont}};
        }

        .valid {
          border-color: {{ButtonNormalBorderColor}};
          border-style: solid;
          border-width: 1px;
          font-size: {{$mediumFont}};
          padding: 1
        }

        .disabled {
          border-color: {{ButtonDisabledBorderColor}};
          border-style: solid;
          border-width: 1px;
          font-size: {{$mediumFont}};
          padding: 1
        }";

    /// <summary>
    /// Source of localized strings.
    /// </summary>
    private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>( VelbebexIoC.DefaultInstanceName );

    /// <summary>
    /// Invalidate runs only after InitializeFooter has attached every subscription, so any
    /// notification it raises arrives after the handlers exist.
    /// </summary>
    public MathsChannelRangeEditor( MathsChannelRangeViewModel viewModel )
    {
        _viewModel = viewModel;
        widthCalcEntry = 252; //change if calc entry width is changed.

        _footerDisposable = new CompositeDisposable();
        _childDisposable = new CompositeDisposable();

        InitializeFooter();

        _viewModel.Invalidate();
    }

    /// <summary>
    /// Formats come before the columns because the entries capture the format objects, and styling
    /// and localization come last because they use the labels, entries, text box and button made by
    /// the builders. Calling CreateColumn1 before CreateHorizontalContainer puts the Max column
    /// above the row.
    /// </summary>
    private void InitializeFooter()
    {
        SetupContainer();
        SetupNumberFormats();
        CreateColumn1();
        CreateHorizontalContainer();
        AssignStyling();
        LocalizeStrings();
    }

    /// <summary>
    /// The digit counts are passed as delegates that always return 3 and 7, and both formats
    /// receive the same localized string.
    /// </summary>
    private void SetupNumberFormats()
    {
        // Create an object to format the values in the entry.
        _siDecimalPlaces = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces( () => 3, _localizer.GetString( "CommonTerms.--.--" ) );

        // Create an object to format the values in the tooltip and prompts.
        _sigFigures = NumberFormatSignificantFigures.CreateSignificantFigures( () => 7, _localizer.GetString( "CommonTerms.--.--" ) );
    }

    private void SetupContainer()
    {
        Homogeneous = false;
        Valign = Align.Start;
        MarginLeft = 10;
        Vexpand = true;
        Halign = Align.Start;
    }

    private void CreateHorizontalContainer()
    {
        // Row placed below the Max column, holding the Min column and then the reset button column
        // from left to right.
        HBox topBox = new( false, default )
        {
            Halign = Align.Start,
            Valign = Align.Start,
            Spacing = 6
        };
        _childDisposable.Add( topBox );
        topBox.Add( SetColumn1() );
        topBox.Add( SetColumn2() );
        Add( topBox );
    }

    private Widget SetColumn2()
    {
        VBox verticalBox = new( false, default );
        _childDisposable.Add( verticalBox );

        // Empty label with the same height and top margin as the Min label, so the reset button
        // lines up with the Min entry beside it.
        Label topLabelSpacer = new()
        {
            HeightRequest = 15, 
            Halign = Align.Start,
            MarginTop = 15
        };
        _childDisposable.Add( topLabelSpacer );
        verticalBox.PackStart( topLabelSpacer, false, false, default );

        _resetToBestGuessTextBox = new FixedSizedTextBox
        {
            Halign = Align.Center,
            Hexpand = false,
            Valign = Align.Fill,
            Vexpand = false,
            MaxWidth = 92,
            MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
            Ellipsize = Pango.EllipsizeMode.Middle,
            CropText = true
        };
        _childDisposable.Add( _resetToBestGuessTextBox );

        // The button takes the text box as its content, and its 92-pixel width request matches the
        // text box's MaxWidth.
        _resetToBestGuessRangeButton = new FixedButton( _resetToBestGuessTextBox, true, true )
        {
            MarginTop = 5, 
            HeightRequest = 22, 
            WidthRequest = 92, 
            Halign = Align.Fill
        };
        _childDisposable.Add( _resetToBestGuessRangeButton );

        verticalBox.PackStart( _resetToBestGuessRangeButton, false, false, default );

        return verticalBox;
    }

    private Widget SetColumn1()
    {
        VBox verticalBox = new( false, default )
        {
            Halign = Align.Start,
            WidthRequest = 92
        };
        _footerDisposable.Add( verticalBox );

        _rangeMinLabel = new Label
        {
            HeightRequest = 15,
            Halign = Align.Start,
            MarginTop = 15
        };
        _footerDisposable.Add( _rangeMinLabel );
        verticalBox.PackStart( _rangeMinLabel, false, false, default );

        // Bound to RangeMin, with MathsChannelRange as the second expression. It displays values
        // through the 3-decimal SI format and gets the 7-significant-figure format from
        // SetupNumberFormats for tooltips and prompts.
        _rangeMinCalculator = new CalculatorEntry<MathsChannelRangeViewModel>( 
                _viewModel, 
                vm => vm.RangeMin, 
                vm => vm.MathsChannelRange, 
                _siDecimalPlaces,
                _sigFigures,
                PositionType.Bottom,
                forcePosNeg: true )
        {
            Halign = Align.Start,
            WidthRequest = widthCalcEntry,
            HeightRequest = 22,
            MarginTop = 5,
        };
        _footerDisposable.Add( _rangeMinCalculator );
        
        // The EventBox catches button releases over the entry so a click on it can open the popup.
        // The handler is removed through a disposable action held in _childDisposable.
        _clickRangeMin = new EventBox();
        _clickRangeMin.Add( _rangeMinCalculator );
        _clickRangeMin.Halign = Align.Start;
        _clickRangeMin.ButtonReleaseEvent += OnRangeMinClick;
        _childDisposable.Add( Disposable.Create( UnSubscribeFromRangeMinButtonRelease ) );

        verticalBox.PackStart( _clickRangeMin, false, false, default );

        return verticalBox;
    }

    private void OnRangeMinClick( object? sender, ButtonReleaseEventArgs args )
    {
        // Button 1 is the primary mouse button, so a right-click (button 3), for example, opens
        // nothing.
        if ( args.Event.Button == 1 )
        {
            _rangeMinCalculator.ShowPopup();
        }
    }

    private void CreateColumn1()
    {
        // Built like the Min column, but packed with Add and added straight to this VBox, so it
        // sits above the row built afterwards.
        VBox verticalBox = new( false , default) { Halign = Align.Start };
        _footerDisposable.Add( verticalBox );

        _rangeMaxLabel = new Label
        {
            HeightRequest = 15,
            Halign = Align.Start,
            MarginTop = 15
        };
        _footerDisposable.Add( _rangeMaxLabel );
        verticalBox.Add( _rangeMaxLabel );

        _rangeMaxCalculator = new CalculatorEntry<MathsChannelRangeViewModel>( 
                _viewModel, 
                vm => vm.RangeMax, 
                vm => vm.MathsChannelRange, 
                _siDecimalPlaces,
                _sigFigures,
                PositionType.Bottom,
                forcePosNeg: true )
        {
            Halign = Align.Start,
            WidthRequest = widthCalcEntry,
            HeightRequest = 22,
            MarginTop = 5,
        };
        _footerDisposable.Add( _rangeMaxCalculator );

        _clickRangeMax = new EventBox();
        _clickRangeMax.Add( _rangeMaxCalculator );
        _clickRangeMax.Halign = Align.Start;
        _clickRangeMax.ButtonReleaseEvent += OnRangeMaxClick;
        _childDisposable.Add( Disposable.Create( UnSubscribeFromRangeMaxClickButtonRelease ) );
        
        verticalBox.Add( _clickRangeMax );

        Add( verticalBox );
    }
    
    private void OnRangeMaxClick( object? sender, ButtonReleaseEventArgs args )
    {
        // Same left-button filter as OnRangeMinClick, applied to the Max entry's popup.
        if ( args.Event.Button == 1 )
        {
            _rangeMaxCalculator.ShowPopup();
        }
    }
    
    /// <summary>
    /// The theme provider is assigned and registered for disposal before it is used. Both entries
    /// start with the valid class, which is the state IsRangeMinMaxValid restores when both flags
    /// are true.
    /// </summary>
    private void AssignStyling()
    {
        _childDisposable.Add( _themeManager = new ThemeCssProvider( CustomCss ) );
        _themeManager.ThemeWidget( _rangeMinLabel, "velbebex_medium_font_size" );
        _themeManager.ThemeWidget( _rangeMaxLabel, "velbebex_medium_font_size" );
        _themeManager.ThemeWidget( _rangeMinCalculator,  ["velbebex_medium_font_size", "valid"] );
        _themeManager.ThemeWidget( _rangeMaxCalculator,  ["velbebex_medium_font_size", "valid"] );
    }


    private void LocalizeStrings()
    {
        _childDisposable.Add( _rangeMinLabel.Localize( "MathsChannels.RangeMin" ) );
        _childDisposable.Add( _rangeMaxLabel.Localize( "MathsChannels.RangeMax" ) );
        _childDisposable.Add( _resetToBestGuessTextBox.Localize( () => _resetToBestGuessTextBox.ContentText, "MathsChannels.RangeResetToBestGuess" ) );

        // Wraps Clicked as an observable: subscribing adds the handler and disposing the
        // subscription removes it, so the click wiring ends when _childDisposable is disposed.
        IObservable<EventPattern<EventArgs>> resetToBestGuessRangeButtonObservable = Observable.FromEventPattern<EventHandler, EventArgs>(
            eventHandler => { _resetToBestGuessRangeButton.Clicked += eventHandler; },
            eventHandler => { _resetToBestGuessRangeButton.Clicked -= eventHandler; } );
        // Each click is routed to the reset command. The button's Sensitive state is passed as a
        // delegate, so its current value is read each time rather than captured once.
        _childDisposable.Add( _resetToBestGuessRangeButton.AttachObserver( _viewModel.ResetToBestGuessRangeCommand, resetToBestGuessRangeButtonObservable, ()=> _resetToBestGuessRangeButton.Sensitive ));

        // A change to either flag restyles both fields from both flags, so the pair shows valid
        // only when Min and Max are both valid.
        _childDisposable.Add( _viewModel.AttachMethodUp( () => _viewModel.IsRangeMinValid, _ => IsRangeMinMaxValid( _viewModel.IsRangeMinValid && _viewModel.IsRangeMaxValid ) ) );
        _childDisposable.Add( _viewModel.AttachMethodUp( () => _viewModel.IsRangeMaxValid, _ => IsRangeMinMaxValid( _viewModel.IsRangeMinValid && _viewModel.IsRangeMaxValid ) ) );
    }


    /// <summary>
    /// The opposite class is removed before the new one is added, so an entry never carries valid
    /// and invalid together; GTK ignores adding a class that is already present, so repeated calls
    /// with the same flag change nothing. For example, Min valid and Max invalid gives false, and
    /// both entries turn invalid.
    /// </summary>
    private void IsRangeMinMaxValid( bool isValid )
    {
        if ( isValid )
        {
            if ( _rangeMinCalculator.StyleContext.HasClass( "invalid" ) )
            {
                _rangeMinCalculator.StyleContext.RemoveClass( "invalid" );
            }
            _rangeMinCalculator.StyleContext.AddClass( "valid" );
            
            if ( _rangeMaxCalculator.StyleContext.HasClass( "invalid" ) )
            {
                _rangeMaxCalculator.StyleContext.RemoveClass( "invalid" );
            }

            _rangeMaxCalculator.StyleContext.AddClass( "valid" );
        }
        else
        {
            if ( _rangeMinCalculator.StyleContext.HasClass( "valid" ) )
            {
                _rangeMinCalculator.StyleContext.RemoveClass( "valid" );
            }
            _rangeMinCalculator.StyleContext.AddClass( "invalid" );
            if ( _rangeMaxCalculator.StyleContext.HasClass( "valid" ) )
            {
                _rangeMaxCalculator.StyleContext.RemoveClass( "valid" );
            }

            _rangeMaxCalculator.StyleContext.AddClass( "invalid" );
        }
    }
    /// <summary>
    /// Footer widgets are released first, then the child set, which also runs the actions that
    /// detach the two click handlers. The base cleanup runs whether or not disposing is true.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if ( disposing )
        {
            _footerDisposable.Dispose();
            _childDisposable.Dispose();
        }

        base.Dispose( disposing );
    }

    /// <summary>
    /// Registered as a disposable action in SetColumn1; it removes the handler added there, so the
    /// EventBox no longer calls back into this editor after disposal.
    /// </summary>
    private void UnSubscribeFromRangeMinButtonRelease()
    {
        this._clickRangeMin.ButtonReleaseEvent -= OnRangeMinClick;
    }
    
    /// <summary>
    /// Counterpart for the Max wrapper, registered in CreateColumn1 and run when _childDisposable
    /// is disposed.
    /// </summary>
    private void UnSubscribeFromRangeMaxClickButtonRelease()
    {
        this._clickRangeMax.ButtonReleaseEvent -= OnRangeMaxClick;
    }
}
