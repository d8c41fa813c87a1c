/*
 * Presents one sweep-type option as a rounded 64×64 image button, with its title and image taken
 * from the view model's resource ids. Clicks go to the view model's Select. Changes to its
 * IsSelected flow back through SetSelected, which updates the selection state and redraws the
 * image.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.SweepTab; 

public class SignalGeneratorSweepTypeChoiceView : ThemedImageLabelButton {

    public SignalGeneratorSweepTypeChoiceView(SignalGeneratorSweepTypeChoiceViewModel vm) 
        : base(vm.TitleResourceId, vm.ImageResourceId, PositionType.Bottom, false, Dimensions.ImageButtonSize.Width,
            Dimensions.ImageButtonSize.Height, Align.Center, Align.Center, 5, 5, "smallFont")
    {
        _signalGeneratorSweepTypeChoiceViewModel = vm;
        WidthRequest = 64;
        HeightRequest = 64;
        // Seeds the selection from the view model before the bindings attach, so the button starts
        // in the view model's state.
        IsSelected = _signalGeneratorSweepTypeChoiceViewModel.IsSelected;
        Rounded = true; 
        InitializeBindings();
        _signalGeneratorSweepTypeChoiceViewModel.Invalidate();
    }
    
    private void InitializeBindings()
    {
        _compositeDisposable.Add(this.AttachObserver(_signalGeneratorSweepTypeChoiceViewModel.Select));
        
        _compositeDisposable.Add(_signalGeneratorSweepTypeChoiceViewModel.AttachMethodUp(
            () => _signalGeneratorSweepTypeChoiceViewModel.IsSelected, 
            SetSelected));
        
        UpdateButtonSelectedStylePerFlag(Selected);
    }

    private void SetSelected(bool isSelected)
    {
        // After the flag is stored, OnStateChanged is invoked with the current State and the image
        // is queued for a redraw. The change therefore shows without another state transition.
        IsSelected = isSelected;
        OnStateChanged(State);
        ThemedImage.QueueDraw();
    }

    private readonly SignalGeneratorSweepTypeChoiceViewModel _signalGeneratorSweepTypeChoiceViewModel;
    /// <summary>
    /// This field is declared after the methods, but its initializer sets it before any constructor
    /// code runs, so InitializeBindings can use it.
    /// </summary>
    private readonly CompositeDisposable _compositeDisposable = new();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _compositeDisposable.Dispose();
        }

        base.Dispose(disposing);
    }
}
