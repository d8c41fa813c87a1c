/*
 * Lets the user pick how probe scaling is given, by equation or by table, and shows the matching
 * sub-view under a two-button selector. The equation and table views come from the view locator
 * for the view model's two child view models and are both attached to the same grid cell, so which
 * one appears depends on the EquationVisible and TableVisible observers. The constructor order
 * matters: Initialize creates mLabelScaling and both sub-views, which Localize and Css then use.
 * All created widgets, observers and the CSS provider are released together on Dispose(true).
 */
using System;
using System.Linq.Expressions;
using Gtk;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs;
using System.Reactive.Disposables;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions.Probes.ValidatingTabs.Scaling;

public class ProbeScalingView : VBox
{
    private readonly ProbeScalingViewModel mViewModel;
    private ButtonPanel<ProbeScalingViewModel> mToggledButton;
    private Label                          mLabelScaling;
    private Widget                         mEquationView;
    private Widget                         mTableView;

      /// <summary>
      /// Returns the same literal on every read; it styles the title_label class that Css applies
      /// to mLabelScaling.
      /// </summary>
      private static string mStylesheet => @"
.title_label {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}
";
    private readonly CompositeDisposable mDisposables = [];
    private readonly IViewLocator mViewLocator        =VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    public ProbeScalingView (ProbeScalingViewModel viewModel)
    {
        mViewModel = viewModel;
        Initialize ();
        Localize ();
        Css ();
        mViewModel.Invalidate ();
    }

    private void Initialize ()
    {
        var base_grid = new Grid {Halign = Align.Center, Hexpand = true, Valign = Align.Start, Vexpand = true};
        var toggled_button = ScalingToggledButton ();
        mEquationView = mViewLocator.CreateView (mViewModel.ProbesScalingEquationViewModel) as Widget;
        // A missing view stops construction with an exception rather than leaving a null child to
        // be sized, attached and toggled later.
        if (mEquationView == null)
            throw new InvalidOperationException ("Equation view cannot be null");
        mDisposables.Add (mEquationView);
        mEquationView.WidthRequest = 231;
        mEquationView.Hexpand      = true;
        mEquationView.Halign       = Align.Center;
        mTableView = mViewLocator.CreateView (mViewModel.ProbesScalingTableViewModel) as Widget;
        if (mTableView == null)
            throw new InvalidOperationException ("Table view cannot be null");
        mDisposables.Add (mTableView);
        mTableView.WidthRequest = 231;
        mTableView.Hexpand      = true;
        mTableView.Halign       = Align.Center;
        base_grid.Attach (toggled_button, 0, 0, 1, 1);
        base_grid.Attach (mEquationView,  0, 1, 1, 1);
        // Same cell (0,1) as the equation view; the two overlap, and their visibility handlers
        // decide what is seen.
        base_grid.Attach (mTableView,     0, 1, 1, 1);
        PackStart (base_grid, true, true, 0);
    }

    private Widget ScalingToggledButton ()
    {
        var grid = new Grid {WidthRequest = 200,  Halign = Align.Center, Hexpand = true, MarginTop = 7, MarginBottom = 10};
        mLabelScaling = new Label {Halign = Align.Start, Hexpand = true, MarginBottom = 4};
        mToggledButton = new ButtonPanel<ProbeScalingViewModel> (mViewModel) {Halign = Align.Fill, Hexpand = true};
        mDisposables.Add (mToggledButton);
        // The two calls differ only in command, state property, text key and the swapped fifth and
        // sixth flags; each button is made 22 pixels high.
        mToggledButton.CreateButton (mViewModel.ShowEquationCommand, vm => vm.EquationVisible, "Probes.ScalingEquation", -1, true, false, -1, -1, false, true).HeightRequest = 22;
        mToggledButton.CreateButton (mViewModel.ShowTableCommand, vm => vm.TableVisible, "Probes.ScalingTable", -1, false, true, -1, -1, false, true).HeightRequest = 22;
        grid.Attach (mLabelScaling, 0, 0, 1, 1);
        grid.Attach (mToggledButton, 0, 1, 1, 1);
        return grid;
    }

    private void Localize ()
    {
        mDisposables.Add (mLabelScaling.Localize ("Probes.ScalingMethod"));
        // Besides localizing the title, Localize attaches the visibility observers, so the
        // sub-views react to EquationVisible and TableVisible from here on.
        mDisposables.Add (mViewModel.AttachMethodUp (() => mViewModel.EquationVisible, EquationVisibility));
        mDisposables.Add (mViewModel.AttachMethodUp (() => mViewModel.TableVisible, TableVisibility));
    }

    private void EquationVisibility (bool visible)
    {
        if (visible)
        {
            // ShowAll follows so that the sub-view's child widgets are shown too, not just the
            // sub-view itself.
            mEquationView.ShowAndEnableShowAll ();
            mEquationView.ShowAll ();
        }
        else
        {
            mEquationView.HideAndDisableShowAll ();
        }
    }
    private void TableVisibility (bool visible)
    {
        if (visible)
        {
            mTableView.ShowAndEnableShowAll ();
            mTableView.ShowAll ();
        }
        else
        {
            mTableView.HideAndDisableShowAll ();
        }
    }

    private void Css ()
    {
        var variableSubstitutionEngine = new VariableSubstitutionEngine ();
        // Defines the name disabled with two mappings: insensitive tied to GTK 3.18, and disabled
        // with no version; the provider below receives this engine along with the stylesheet.
        variableSubstitutionEngine.Define (
            "disabled",
            [
                new VariableMapping (new GtkVersion (3, 18), "insensitive"),
                new VariableMapping (null, "disabled")
            ]);
        var provider = new ThemeCssProvider (mStylesheet, variableSubstitutionEngine);
        provider.ThemeWidget (mLabelScaling , "title_label");
        mDisposables.Add (provider);
    }

    protected override void Dispose (bool disposing)
    {
        if(disposing) 
            mDisposables.Dispose ();
        base.Dispose (disposing);
    }
}
