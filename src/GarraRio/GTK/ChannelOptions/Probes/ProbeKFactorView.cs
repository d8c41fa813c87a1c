/*
 * Edits a probe's k-factor through a calculator entry wrapped in plus/minus buttons, under a
 * localized title. The entry is nested in a FixedBox inside an EventBox, and PlusMinusGroup wraps
 * that EventBox, so left clicks anywhere in it open the calculator popup. Every created part, the
 * removal of the click handler and the CSS provider go into mDisposables, which Dispose(true)
 * releases together. Visibility is driven by the view model's IsAvailable value.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Container = Gtk.Container;
using Object = GLib.Object;
using Disposable = System.Reactive.Disposables.Disposable;

namespace GarraRio.GTK.ChannelOptions.Probes;

public class ProbeKFactorView : Grid
{
    private Label                        mLabelTitle;
    private CalculatorEntry<ProbeKFactorViewModel> mEntry;
    private PlusMinusGroup               mPlusMinus;
    private EventBox                     mEventbox;
    private readonly ProbeKFactorViewModel mViewModel;
    private readonly CompositeDisposable mDisposables = [];

    public ProbeKFactorView (ProbeKFactorViewModel vm)
    {
        mViewModel = vm;
        Initialize ();
        Bind ();
        mViewModel.Invalidate ();
    }

    private void Initialize ()
    {
        ColumnHomogeneous                = true;
        Valign       = Align.Fill;
        Halign       = Align.Fill;
        Vexpand      = false;
        Hexpand      = true;
        MarginTop    = 15;
        // NoShowAll keeps a parent's ShowAll from revealing this grid, leaving Available as the
        // path that shows or hides it.
        NoShowAll    = true;
        mLabelTitle  = new Label {Halign = Align.Start, HeightRequest = 15, MarginBottom = 5};
        // The entry is given selectors for KFactor and KFactorRange on the view model, and
        // RoundOnClose is turned off for it.
        mEntry       = new CalculatorEntry<ProbeKFactorViewModel> (mViewModel, vm => vm.KFactor, vm => vm.KFactorRange, PositionType.Bottom, 3) {RoundOnClose = false};
        mDisposables.Add (mEntry);
        var fixedBox = new FixedBox (true, false) {Hexpand = true, Vexpand = true, Valign = Align.Fill, Halign = Align.Fill};
        fixedBox.Add (mEntry);
        mEventbox = new EventBox {Hexpand = true, Vexpand = true, Valign = Align.Fill, Halign = Align.Fill};
        mEventbox.Add (fixedBox);
        mEventbox.ButtonReleaseEvent           += OnEntryButtonRelease;
        // Wrapping OnDispose in a disposable makes disposal of this grid detach the release
        // handler from the event box.
        mDisposables.Add (Disposable.Create (OnDispose));
        mPlusMinus = new PlusMinusGroup (mEventbox, mViewModel.DecreaseKFactor, mViewModel.IncreaseKFactor, UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize) {HeightRequest = 22, Halign = Align.Fill, Hexpand = true};
        mDisposables.Add (mPlusMinus);
        // The title spans three columns in row 0 while the plus/minus group covers the first two
        // columns of row 1; with homogeneous columns the group takes two thirds of the width.
        Attach (mLabelTitle, 0, 0, 3, 1);
        Attach (mPlusMinus, 0, 1, 2, 1);
        ApplyStyleSheet ();
    }

    private void ApplyStyleSheet ()
    {
        var themedCssProvider = new ThemedCssProvider ();
        mDisposables.Add (themedCssProvider);
        themedCssProvider.ThemeWidget (mLabelTitle);
        mEntry.StyleContext.AddClass ("velbebex_medium_font_size");
    }

    private void Bind ()
    {
        mDisposables.Add (mLabelTitle.Localize ("Probes.KFactorLabel"));
        mDisposables.Add (mViewModel.AttachMethodUp (() => mViewModel.IsAvailable, Available));
    }

    private void OnEntryButtonRelease (object o, ButtonReleaseEventArgs args)
    {
        // Only the primary button (1) opens the popup; other buttons are ignored.
        if(args.Event.Button == 1)
            mEntry.ShowPopup ();
    }

    private void Available (bool available)
    {
        if (available)
            this.ShowAndEnableShowAll ();
        else
            this.HideAndDisableShowAll ();
    }

    protected override void Dispose (bool disposing)
    {
        if (disposing)
            mDisposables.Dispose ();
        base.Dispose (disposing);
    }

    private void OnDispose ()
    {
        mEventbox.ButtonReleaseEvent -= OnEntryButtonRelease;
    }
}
