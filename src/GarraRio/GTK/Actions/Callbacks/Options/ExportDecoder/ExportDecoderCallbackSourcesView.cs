/*
 * Shows a localized heading above a wrapping multi-state choice control that is built directly
 * from the view model's Sources. SetupControls places the label in row 0 and the control in row 1,
 * then themes the label through a ThemedCssProvider. SetupBindings only localizes the heading
 * text. Once both have run, the constructor calls Invalidate on the view model. The label,
 * control, provider and localization subscription all live in one CompositeDisposable, which
 * Dispose releases.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Actions.Callbacks.Options.ExportDecoder;

public class ExportDecoderCallbackSourcesView : Grid {

    #region Private Fields

    private readonly ExportDecoderCallbackSourcesViewModel _vm;
    private readonly CompositeDisposable _disposables = new();

    // Controls
    private Label                                              _label;
    private SynchronizedChoiceWrappingMultiStateControl _input;
        
    #endregion

    #region Constructors

    public ExportDecoderCallbackSourcesView(ExportDecoderCallbackSourcesViewModel vm) {
        _vm = vm;

        SetupControls();
        SetupBindings();

        _vm.Invalidate();
    }
        
    #endregion

    #region Methods

    private void SetupControls() {
        this.Valign  = Align.Fill;
        this.Vexpand = false;
        this.Halign  = Align.Fill;
        this.Hexpand = true;

        _label = new Label() {
            Halign       = Align.Start,
            Valign       = Align.End,
            MarginTop    = 15,
            MarginBottom = 5
        };
            
        // The choices come from _vm.Sources, which is passed in here; this view adds no other
        // binding for them.
        _input = new SynchronizedChoiceWrappingMultiStateControl(210, 
                                                                 22, 
                                                                 1, 
                                                                 _vm.Sources);

        // Dispose
        _disposables.Add(_label);
        _disposables.Add(_input);

        Attach(_label, 0, 0, 1, 1);
        Attach(_input, 0, 1, 1, 1);
        ShowAll();

        // Styling is applied after the label has been attached and shown.
        SetupCss();
    }

    private void SetupCss() {
        // Label
        var cssProvider             = new ThemedCssProvider();
        _disposables.Add(cssProvider);
        cssProvider.ThemeWidget(_label);
    }

    private void SetupBindings() {
        _disposables.Add(_label.Localize("Actions.Callback_ExportData_Sources_Label"));
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion
}
