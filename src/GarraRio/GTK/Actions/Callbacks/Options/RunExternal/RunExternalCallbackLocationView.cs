/*
 * Edits the path of the application that the run-external callback launches, using an Entry kept
 * in two-way step with the view model's AppLocation beneath a localized label. SetupBindings
 * subscribes to AppLocation changes and hooks the entry's Changed event to copy typed text back.
 * It then writes the current AppLocation into the entry so the field opens with the stored path.
 * When GTK realizes the entry, the entry takes keyboard focus. Handlers and widgets are released
 * together through the CompositeDisposable in Dispose.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.Actions.Callbacks.Options.RunExternal;

public class RunExternalCallbackLocationView : Grid {
    #region Private Fields

    // Constants
    private const string ValidTextBoxStyleContent = "\r\n@define-color valid_border_color {{TextBoxEnabledBorderColor}};\r\n@define-color foreground_color {{MainWindowForegroundColor}};\r\n\r\n.valid {\r\n  border-color: @valid_border_color;\r\n  border-style: solid;\r\n  border-width: 1px;\r\n  color: @foreground_color;\r\n  font-size: {{$mediumFont}};\r\n  padding: 2px\r\n}";


    private readonly RunExternalCallbackLocationViewModel _vm;
    private readonly CompositeDisposable _disposables = new();

    // Controls
    private Label _label;
    private Entry _input;

    #endregion

    #region Constructors

    public RunExternalCallbackLocationView(RunExternalCallbackLocationViewModel vm) {
        _vm = vm;

        // Setup the Ui 
        SetupControls();
        SetupBindings();
    }

    #endregion

    #region Methods

    private void SetupControls() {
        Valign  = Align.Fill;
        Vexpand = false;
        Halign  = Align.Fill;
        Hexpand = true;

        // Label
        _label = new Label {
            HeightRequest = 15,
            MarginBottom  = 5,
            Halign        = Align.Start,
            Valign        = Align.End
        };

        // Input
        _input = new Entry {
            HeightRequest = 22,
            Hexpand       = true,
            Vexpand       = false,
            Halign        = Align.Fill,
            Valign        = Align.Fill,
            HasFrame      = true,
            WidthChars    = 5
        };

        // Focus is requested from the Realized handler, once the entry belongs to a realized
        // window, rather than during construction.
        _input.Realized += OnRealized;
        _disposables.Add(Disposable.Create(() => _input.Realized -= OnRealized));

        // Dispose
        _disposables.Add(_label);
        _disposables.Add(_input);

        Attach(_label, 0, 0, 1, 1);
        Attach(_input, 0, 1, 1, 1);
        ShowAll();

        SetupCss();
    }

    private void SetupCss() {
        // Label
        var cssProvider             = new ThemedCssProvider();
        var cssValidTextBoxProvider = new ThemeCssProvider(ValidTextBoxStyleContent, null);

        _disposables.Add(cssProvider);
        _disposables.Add(cssValidTextBoxProvider);

        cssProvider.ThemeWidget(_label);
        // Uses the same valid-class styling as the arguments entry, from an identical CSS
        // template.
        cssValidTextBoxProvider.ThemeWidget(_input, "valid", false);
    }

    private void SetupBindings() {
        _disposables.Add(_label.Localize("Actions.Callback_RunExternal_FileLocation_Label"));
        _disposables.Add(_vm.AttachMethodUp(() => _vm.AppLocation, vm => Update(vm)));

        _input.Changed += OnInputChanged;
        _disposables.Add(Disposable.Create(() => _input.Changed -= OnInputChanged));

        // This runs after the Changed handler is hooked. So when the stored path differs from the
        // empty entry, writing it here also fires OnInputChanged, which assigns the same value
        // back to AppLocation.
        Update(_vm.AppLocation);
    }

    private void Update(string toolTip) {
        _input.Text = toolTip;
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region GTK Event Handlers

    private void OnRealized(object o, EventArgs args) {
        _input.GrabFocus();
    }

    private void OnInputChanged(object o, EventArgs args) {
        // Copies the whole entry text on every change, so clearing the entry sets AppLocation to
        // an empty string.
        _vm.AppLocation = _input.Text;
    }

    #endregion
}
