/*
 * Renders a themed, rounded button that shows a save icon and the save callback's target location,
 * and starts the view model's file selection when clicked. The text box sits in a FixedBox next to
 * the icon inside the button's content grid. Each size allocation of that box caps the text box
 * width, so long paths are ellipsized in the middle. The shown text is worked out again whenever
 * FileLocation changes. All widgets, the size handler and the bindings are released together when
 * the view is disposed.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.Actions.Callbacks.Options.Save;

public class SaveCallbackLocationView : Grid {

    #region Private Fields

    private readonly SaveCallbackLocationViewModel _vm;
    private readonly CompositeDisposable _disposables = new();

    // Controls 
    private ThemedImage            _icon;
    private FixedSizedTextBox      _content;
    private ThemedGridButton       _button;

    #endregion

    #region Constructors

    public SaveCallbackLocationView(SaveCallbackLocationViewModel vm) {
        _vm = vm;

        // Setup the Ui 
        SetupControls();
        SetupBindings();
            
    }

    #endregion

    #region Methods

    private void SetupControls() {
        this.Valign  = Align.Fill;
        this.Vexpand = false;
        this.Halign  = Align.Fill;
        this.Hexpand = true;

        // Container
        _button = new ThemedGridButton(false, Align.Center, Align.Fill) {
            HeightRequest = 22,
            Valign        = Align.Center,
            Halign        = Align.Fill,
            Hexpand       = true,
            Rounded       = true,
            Bordered      = true
        };
            
        _button.StyleContext.AddClass("ptib_normal");
            

        var grid = new Grid() {
            Valign  = Align.Start,
            Vexpand = false,
            Halign  = Align.Fill,
            Hexpand = true
        };
        
        // NoShowAll keeps the ShowAll call below from changing the icon's visibility, so its own
        // Visible flag decides whether it shows.
        _icon = new ThemedImage("IconsImages.Actions_Callback_Save_104x64", false, 26, 16) {
            MarginLeft = 4,
            Visible    = true,
            NoShowAll  = true
        };
            
        _content = new FixedSizedTextBox() {
            Valign      = Align.Center,
            Halign      = Align.Fill,
            Hexpand     = false,
            Vexpand     = false,
            Ellipsize   = Pango.EllipsizeMode.Middle,
            CropText    = true,
            MaxFontSize = FontSizeVariables.MediumFontSize,
            MarginLeft  = 8
        };

        var box = new FixedBox(true, true) {
            Hexpand = true,
            Vexpand = true
        };

        box.SizeAllocated += OnBoxSizeAllocated;

        // The size handler is removed on disposal, so it stops writing to the disposed text box.
        _disposables.Add(Disposable.Create(() => {
            box.SizeAllocated -= OnBoxSizeAllocated;
        }));
        
        box.Add(_content);
        
        // Dispose
        _disposables.Add(_button);
        _disposables.Add(_icon);
        _disposables.Add(_content);
        _disposables.Add(box);

        grid.Attach(_icon, 0, 0, 1, 1);
        grid.Attach(box, 1, 0, 1, 1);

        _button.ContentGrid.Add(grid);
        
        Add(_button);
        ShowAll();
    }

    private void SetupBindings() {
        // A click runs SelectFile on the view model; the returned subscription is disposed along
        // with the view.
        _disposables.Add(_button.AttachObserver(_vm.SelectFile));

        // Shows the chosen path, or the caption while no path is chosen.
        _disposables.Add(_content.Localize(_vm, new System.Linq.Expressions.Expression<Func<object>>[] { () => _vm.FileLocation },
            _ => string.IsNullOrWhiteSpace(_vm.FileLocation) ? "Actions.Callback_Save_FileLocation" : "\\{}" + _vm.FileLocation));
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Event Handlers
        
    private void OnBoxSizeAllocated(object o, SizeAllocatedArgs args) {
        // Keeps 10 pixels of the box free and never goes below 1. A 300-pixel allocation gives
        // 290, and a 4-pixel one gives 1 instead of -6.
        _content.MaxWidth = Math.Max(args.Allocation.Width - 10, 1);
    }

    #endregion
}
