/*
 * Shows a localized Viewports.IsSquareLabel title over a two-button Off/On panel bound to the view
 * model. The Off button is created from the view model's Off member and tied to IsIrregular. The
 * On button is created from On and tied to IsSquare. Build creates and places everything and
 * themes the title. Localize then attaches the title text, and the view model's Invalidate runs
 * last.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ViewRelated;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using Label = Gtk.Label;

namespace GarraRio.GTK.Viewports.Views;
public class ViewSquareView : Grid
{
    private readonly ViewSquareViewModel _vm;
    private readonly CompositeDisposable _eventHandlers = new();
    private Label _isSquareLabel;
    private ButtonPanel<ViewSquareViewModel> _isSquare;

    public ViewSquareView(ViewSquareViewModel vm)
    {
        _vm = vm;
        Build();
        Localize();
        _vm.Invalidate();
    }
    private void Build()
    {
        Hexpand = true;
        Halign = Align.Fill;
        // The columns are homogeneous and the title spans three of them while the button panel
        // spans two. The panel therefore takes two thirds of the grid's width.
        ColumnHomogeneous = true;
        MarginBottom = 15;
        
        _isSquareLabel = new Label {
            Halign = Align.Start,
            Hexpand = true,
            Valign = Align.Start,
            HeightRequest = 15
        };

        _isSquare = new ButtonPanel<ViewSquareViewModel>(_vm) {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            HeightRequest = 22,
            MarginTop = 5,
            ColumnHomogeneous = true
        };

        // The label and the panel are owned by _eventHandlers and are disposed with this view.
        _eventHandlers.Add(_isSquareLabel);
        _eventHandlers.Add(_isSquare);
        
        _isSquare.CreateButton(_vm.Off, vm => vm.IsIrregular, "CommonTerms.Off", -1, true, false, -1, 22, false, true);
        _isSquare.CreateButton(_vm.On, vm => vm.IsSquare, "CommonTerms.On", -1, false, true, -1, 22, false, true);


        Attach(_isSquareLabel, 0, 0, 3, 1);
        Attach(_isSquare, 0, 1, 2, 1);
        BindStyles();
    }

    private void BindStyles()
    {
        var cssStylistTitle = new ThemedCssProvider();
        _eventHandlers.Add(cssStylistTitle);
        cssStylistTitle.ThemeWidget(_isSquareLabel);
    }

    private void Localize()
    {
        _eventHandlers.Add(_isSquareLabel.Localize("Viewports.IsSquareLabel"));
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
