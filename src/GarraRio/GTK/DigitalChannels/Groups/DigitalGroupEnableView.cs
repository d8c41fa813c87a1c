/*
 * Shows a full-width strip of two buttons, Off then On, that run the view model's Disable and
 * Enable actions and show their state from IsDisabled and IsEnabled. The panel and both buttons
 * are released together when the widget is disposed.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Groups;

namespace GarraRio.GTK.DigitalChannels.Groups;

#pragma warning disable CS8861

public class DigitalGroupEnableView: HBox
{
    private readonly DigitalGroupEnableViewModel enableViewModel;
    private readonly CompositeDisposable disposables = new ();


    public DigitalGroupEnableView(DigitalGroupEnableViewModel vm)
    {
        enableViewModel = vm;
        InitializeComponent();
        enableViewModel.Invalidate();
    }

    
    private void InitializeComponent()
    {
        Halign = Align.Fill;
        Hexpand = true;
        
        var buttonPanel = new ButtonPanel<DigitalGroupEnableViewModel>(enableViewModel)
        {
            Halign = Align.Fill,
            Valign = Align.Start,
            Hexpand = true,
            Vexpand = false,
            HeightRequest = 22
        };
        disposables.Add(buttonPanel);
        
        var btn = buttonPanel.CreateButton(enableViewModel.Disable, vm => vm.IsDisabled, "CommonTerms.Off", 0, true, false);
        disposables.Add(btn);
        var btn2 = buttonPanel.CreateButton(enableViewModel.Enable, vm => vm.IsEnabled, "CommonTerms.On", 1, false, true);
        disposables.Add(btn2);
        
        PackStart(buttonPanel, true, true, 0);
    }

    
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            disposables.Dispose();

        base.Dispose(disposing);
    }
}
