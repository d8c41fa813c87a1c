/*
 * Builds a themed, rounded button with an open icon beside a path caption, used to choose the
 * export decoder's output file. SetupControls puts the icon and a FixedBox holding the text box
 * inside the button's content grid. SetupBindings then links clicks to the view model's SelectFile
 * and keeps the text in step with FileLocation. Each size allocation of the box caps the text box
 * width, so long paths are ellipsized in the middle. Every widget, handler and subscription goes
 * into one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.Actions.Callbacks.Options.ExportDecoder;

public class ExportDecoderCallbackLocationView : Grid {

    #region Private Fields

    private readonly ExportDecoderCallbackLocationViewModel _vm;
    private readonly CompositeDisposable _disposables = new();

    // Controls 
    private ThemedImage       _icon;
    private FixedSizedTextBox _content;
    private ThemedGridButton  _button;

    #endregion

    #region Constructors

    public ExportDecoderCallbackLocationView(ExportDecoderCallbackLocationViewModel vm) {
        _vm = vm;

        // Setup the Ui 
        SetupControls();
        // Bindings must run after SetupControls because they use _button and _content; in the
        // other order both fields would still be null.
        SetupBindings();
            
    }

    #endregion

    #region Methods

    private void SetupControls() {
        Valign  = Align.Fill;
        Vexpand = false;
        Halign  = Align.Fill;
        Hexpand = true;

        // Container
        _button = new ThemedGridButton(isInverted: false, gridHorizontalAlign: Align.Fill) {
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


        // NoShowAll stops the ShowAll call at the end of this method from changing the icon's
        // visibility, so its own Visible flag decides whether it shows.
        _icon = new ThemedImage("IconsImages.Actions_Open_104x64", false, 26, 16) {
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

        var box = new FixedBox(true, keepHeight: true) {
            Hexpand = true,
            Vexpand = true
        };

        box.SizeAllocated += OnBoxSizeAllocated;

        // The SizeAllocated handler is removed when the view is disposed, so it no longer writes
        // to the disposed text box.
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
        _disposables.Add(_button.AttachObserver(_vm.SelectFile));

        // Shows the chosen path, or the caption while no path is chosen.
        _disposables.Add(_content.Localize(_vm, new System.Linq.Expressions.Expression<Func<object>>[] { () => _vm.FileLocation },
            _ => string.IsNullOrWhiteSpace(_vm.FileLocation) ? "Actions.Callback_ExportData_FileLocation_Text" : "\\{}" + _vm.FileLocation));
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
        // Leaves 10 pixels of the box unused and never goes below 1. A 200-pixel allocation gives
        // a MaxWidth of 190, and an 8-pixel one gives 1 rather than -2.
        _content.MaxWidth = Math.Max(args.Allocation.Width - 10, 1);
    }
    

    #endregion
}
