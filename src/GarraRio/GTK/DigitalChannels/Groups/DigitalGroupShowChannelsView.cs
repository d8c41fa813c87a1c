/*
 * Stacks a localized, themed title over a fixed-size Off/On button pair. The buttons collapse or
 * expand the group's channels through the view model, and ChannelsCollapsed and ChannelsExpanded
 * show which one is active. Everything created here, including the theme provider and the
 * localization subscription, goes into one CompositeDisposable that is released on dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Groups;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;

namespace GarraRio.GTK.DigitalChannels.Groups;

#pragma warning disable CS8861

public class DigitalGroupShowChannelsView: VBox
{
    private readonly DigitalGroupShowChannelsViewModel showChannelsViewModel;
    private Label titleLabel;
    private readonly CompositeDisposable disposables = new ();


    public DigitalGroupShowChannelsView(DigitalGroupShowChannelsViewModel vm)
    {
        showChannelsViewModel = vm;
        InitializeComponent();
        InitializeDataBindings();
        showChannelsViewModel.Invalidate();
    }


    private void InitializeComponent()
    {
        Valign = Align.Start;
        Vexpand = false;
        
        titleLabel = new Label
        {
            Halign = Align.Start,
            Valign = Align.Start,
            Hexpand = false,
            Vexpand = false,
            Text = ""
        };
        var labelProvider = new GarraRio.GTK.Helpers.Theme.ThemedCssProvider();
        labelProvider.ThemeWidget(titleLabel);
        disposables.Add(labelProvider);
        
        var buttonPanel = new ButtonPanel<DigitalGroupShowChannelsViewModel>(showChannelsViewModel)
        {
            Halign = Align.Start,
            Valign = Align.Start,
            Hexpand = false,
            Vexpand = false,
            HeightRequest = 22,
            WidthRequest = 126,
            MarginTop = 5
        };
        disposables.Add(buttonPanel);
        
        var btn = buttonPanel.CreateButton(showChannelsViewModel.CollapseChannels, vm => vm.ChannelsCollapsed, "CommonTerms.Off", 0, true, false);
        disposables.Add(btn);
        var btn2 = buttonPanel.CreateButton(showChannelsViewModel.ExpandChannels, vm => vm.ChannelsExpanded, "CommonTerms.On", 1, false, true);
        disposables.Add(btn2);

        PackStart(titleLabel, false, false, 0);
        PackStart(buttonPanel, false, false, 0);
    }


    private void InitializeDataBindings()
    {
        disposables.Add(titleLabel.Localize("DigitalPorts.ShowChannels"));
    }

    
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            disposables.Dispose();

        base.Dispose(disposing);
    }
}
