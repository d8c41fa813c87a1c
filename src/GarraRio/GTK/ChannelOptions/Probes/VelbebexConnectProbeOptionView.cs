/*
 * Shows the name of a connected probe and a zero-offset calibration button, both driven by the
 * view model. The label text is a localization key built from ProbeName and is refreshed when
 * ProbeName changes. Visibility is handled by hand: NoShowAll keeps a parent's ShowAll away, and
 * the IsAvailable observer shows or hides the label, the button and this box together.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using GLib;
using Gtk;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Object = GLib.Object;

namespace GarraRio.GTK.ChannelOptions.Probes;

public class VelbebexConnectProbeOptionView : VBox
{
    private readonly VelbebexConnectProbeOptionViewModel   mViewModel;
    private readonly Label                             mLabelProbeName = new ("") {Halign = Align.Start, LineWrapMode = Pango.WrapMode.WordChar, LineWrap = true, MaxWidthChars = 32};
    private readonly Button                            mButtonCalibrate = new ("");
    private readonly CompositeDisposable               mDisposables     = [];

    public VelbebexConnectProbeOptionView (VelbebexConnectProbeOptionViewModel vm)
    {
        mViewModel = vm;
        Initialize ();
        Bind ();
        mViewModel.Invalidate ();
    }

    private void Initialize ()
    {
        NoShowAll = true;
        PackStart (mLabelProbeName, false, false, 0);
        PackStart (mButtonCalibrate, false, false, 0);
        var themedCssProvider = new ThemedCssProvider ();
        mDisposables.Add (themedCssProvider);
        themedCssProvider.ThemeWidget (mLabelProbeName, "velbebex_medium_font_size");
    }

    private void Bind ()
    {
        mDisposables.Add (mButtonCalibrate.Localize ("Toolbars.Probes.ZeroOffset"));
        mDisposables.Add (mButtonCalibrate.AttachObserver (mViewModel.CalibrateProbe));
        // The button's visibility also follows IsCalibrationAvailable directly, apart from the
        // IsAvailable observer below.
        mDisposables.Add (mViewModel.AttachMethodUp (() => mViewModel.IsCalibrationAvailable, x => mButtonCalibrate.Visible = x));
        mDisposables.Add (mLabelProbeName.Localize (() => mLabelProbeName.Text, mViewModel, [() => mViewModel.ProbeName], FormatProbeName));
        mDisposables.Add (mViewModel.AttachMethodUp (() => mViewModel.IsAvailable, x =>
        {
            if (x)
            {
                mLabelProbeName.Show ();
                // When the probe becomes available the button is shown only if calibration is also
                // available, in line with the observer above.
                if (mViewModel.IsCalibrationAvailable)
                    mButtonCalibrate.Show ();
                Show ();
            }
            else
            {
                mLabelProbeName.Hide ();
                mButtonCalibrate.Hide ();
                Hide ();
            }
        }));
    }

    private static string FormatProbeName (object[] args)
    {
        // Builds the resource key from the first value; for a ProbeName of ABC the key is
        // Probes.DeviceProbeABCLongName.
        return $"Probes.DeviceProbe{args[0]}LongName";
    }

    protected override void Dispose (bool disposing)
    {
        if (disposing)
            mDisposables.Dispose ();
        base.Dispose (disposing);
    }
}
