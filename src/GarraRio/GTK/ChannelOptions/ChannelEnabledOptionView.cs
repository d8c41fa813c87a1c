/*
 * Shows an Off/Manual/Auto choice as three buttons in a 190-pixel panel. The buttons are wired to
 * the commands SetOff, SetManual and SetAuto and paired with IsOff, IsManual and IsAuto. The panel
 * is built before Invalidate runs, and Dispose releases it through _disposables.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.ChannelOptions;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions;
public class ChannelEnabledOptionView : Grid
{
    readonly ChannelEnabledOptionViewModel _vm;

    readonly CompositeDisposable _disposables = new();
    ButtonPanel<ChannelEnabledOptionViewModel> _buttonPanel;

    public ChannelEnabledOptionView(ChannelEnabledOptionViewModel vm)
    {
        _vm = vm;
        BuildInterface();
        _vm.Invalidate();
    }

    void BuildInterface()
    {
        Hexpand = true;
        Halign = Align.Fill;

        // Hexpand false and Start alignment keep the panel at its 190-pixel width request even
        // when this grid fills a wider space.
        _buttonPanel =
        new(_vm)
        {
            Halign = Align.Start,
            Hexpand = false,
            Valign = Align.Start,
            HeightRequest = 22,
            ColumnHomogeneous = true,
            WidthRequest = 190
        };
        _disposables.Add(_buttonPanel);
        _buttonPanel.CreateButton(_vm.SetOff, vm => vm.IsOff, "CommonTerms.Off", -1, true, false, -1, -1, true, true).HeightRequest = 22;
        _buttonPanel.CreateButton(_vm.SetManual, vm => vm.IsManual, "Channel.Manual", -1, false, false, -1, -1, false, true).HeightRequest = 22;
        _buttonPanel.CreateButton(_vm.SetAuto, vm => vm.IsAuto, "Channel.Auto", -1, false, true, -1, -1, true, true).HeightRequest = 22;
        Attach(_buttonPanel, 0, 0, 1, 1);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing) _disposables.Dispose();
        base.Dispose(disposing);
    }
}
