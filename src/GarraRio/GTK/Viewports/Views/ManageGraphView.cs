/*
 * Shows a localized Viewports.Manage title above a wrapping multi-state choice control built from
 * the view model's ViewportMembers. The widgets are created first, then the title is themed and
 * localized, and the view model's Invalidate runs last. The title, the choice control, the theme
 * provider and the localization subscription all go into one CompositeDisposable. Disposing the
 * view releases them together.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ViewRelated;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using Label = Gtk.Label;

namespace GarraRio.GTK.Viewports.Views;

public class ManageGraphView : Grid
{
    private readonly ManageGraphViewModel _vm;
    private Label _mangeGraphsLabel;
    private SynchronizedChoiceWrappingMultiStateControl _verticalDivisions;
    private readonly CompositeDisposable _eventHandlers = [];

    public ManageGraphView(ManageGraphViewModel vm)
    {
        _vm = vm;
        Build();
        Bind();
        Localize();
        _vm.Invalidate();
    }

    private void Build()
    {
        Hexpand = true;
        Vexpand = false;
        Halign = Align.Fill;
        Valign = Align.Start;
        MarginBottom = 15;

        _mangeGraphsLabel = new Label
        {
            Valign = Align.Start,
            Halign = Align.Start,
            HeightRequest = 15
        };
        _eventHandlers.Add(_mangeGraphsLabel);

        Attach(_mangeGraphsLabel, 0, 0, 1, 1);

        // The choice control receives the ViewportMembers collection itself and sits in row 1,
        // directly below the title.
        _verticalDivisions = new SynchronizedChoiceWrappingMultiStateControl(60, 22, 3,
            _vm.ViewportMembers)
        {
            MarginRight = 2,
            MarginTop=5
        };
        _eventHandlers.Add(_verticalDivisions);
        Attach(_verticalDivisions, 0, 1, 1, 1);
    }

    private void Bind()
    {
        var cssStylistTitle = new ThemedCssProvider();
        _eventHandlers.Add(cssStylistTitle);
        cssStylistTitle.ThemeWidget(_mangeGraphsLabel);
    }

    private void Localize()
    {
        _eventHandlers.Add(_mangeGraphsLabel.Localize("Viewports.Manage"));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _eventHandlers.Dispose();
        }
        base.Dispose(disposing);
    }
}
