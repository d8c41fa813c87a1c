/*
 * Shows one probe as a selectable grid button whose label is the probe's short name and whose
 * selected state follows the view model's Selected property. The base constructor runs first, and
 * Bind then reads mLabel, so the label must already exist from Initialize by the time the
 * constructor body runs. Releasing the button runs the view model's SelectProbe command, and the
 * resulting Selected change flows back through SetSelection.
 */
using System.Linq.Expressions;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Probes;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions.Probes;

public class ProbeChildButtonView : ThemedGridButton
{
    private readonly ProbeChildButtonViewModel mViewModel;
    private Label mLabel;

    public ProbeChildButtonView (ProbeChildButtonViewModel vm)
        : base (false, Align.Center, Align.Center)
    {
        mViewModel = vm;
        Bind ();
        mViewModel.Invalidate ();
    }

    protected override void Initialize ()
    {
        mLabel = new Label {LineWrap = true, LineWrapMode = Pango.WrapMode.WordChar};
        ContentGrid.Attach (mLabel, 0, 0, 1, 1);
        HeightRequest = 40;
        var themedCssProvider = new ThemeCssProvider (mOverriding, null);
        Disposable.Add (themedCssProvider);
        themedCssProvider.ThemeWidget (mLabel, "velbebex_medium_font_size");
    }

    private void Bind ()
    {
        mLabel.Text = mViewModel.Probe.ShortName;
        Disposable.Add (mViewModel.AttachMethodUp (() => mViewModel.Selected, _ => SetSelection ()));
        SetSelection ();
    }

    private void SetSelection ()
    {
        // Returns without touching the widget once the shared Disposable has been disposed, so a
        // late Selected notification does nothing.
        if (Disposable.IsDisposed)
            return;
        IsSelected = mViewModel.Selected;
        StyleContext.AddClass ("ptib_highlight");
    }

    private const string mOverriding = @"

@define-color gb_fg_selected {{ButtonSelectedForegroundColor}};
.selected,
.selected * {
  color: @gb_fg_selected;
}
";

    protected override bool OnButtonReleaseEvent (EventButton eventButton)
    {
        mViewModel.SelectProbe.Execute (null);
        return base.OnButtonReleaseEvent (eventButton);
    }
}
