/*
 * Edits the free-text arguments for the run-external callback through a two-way link between an
 * Entry and the view model's Arguments. The heading row packs a localized label next to a context
 * help button, and the entry sits in the row below, styled with the valid CSS class. Typing pushes
 * the entry text into Arguments through OnInputChanged. In the other direction, AttachMethodUp
 * calls Update to write changes of Arguments back into the entry. Controls must be created before
 * bindings, and Dispose releases every widget, provider and handler held in the shared
 * CompositeDisposable.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.Actions.Callbacks.Options.RunExternal;

public class RunExternalCallbackArgumentsView : Grid {

    #region Private Fields
       
    // Constants
    private const string ValidTextBoxStyleContent = "\r\n@define-color valid_border_color {{TextBoxEnabledBorderColor}};\r\n@define-color foreground_color {{MainWindowForegroundColor}};\r\n\r\n.valid {\r\n  border-color: @valid_border_color;\r\n  border-style: solid;\r\n  border-width: 1px;\r\n  color: @foreground_color;\r\n  font-size: {{$mediumFont}};\r\n  padding: 2px\r\n}";


    private readonly RunExternalCallbackArgumentsViewModel _vm;
    private readonly CompositeDisposable _disposables = new();
    
    // Controls
    private Label                         _label;
    private Entry                         _input;
        
    #endregion
    #region Constructors

    public RunExternalCallbackArgumentsView(RunExternalCallbackArgumentsViewModel vm) {
        _vm = vm;

        // Setup the Ui 
        SetupControls();
        SetupBindings();

        // Percolate the inner VM changes up as this is the VM container
        _vm.Invalidate();
    }
        

    #endregion

    #region Methods

    private void SetupControls() {
        this.Valign  = Align.Fill;
        this.Vexpand = false;
        this.Halign  = Align.Fill;
        this.Hexpand = true;
        
        // Label
        _label = new Label() {
            HeightRequest = 15,
            Halign        = Align.Start,
            Valign        = Align.End
        };
        
        var context = new ContextHelpButton("ContextHelp.Actions_RunExternalArguments",
                                            "IconsImages.General_InfoButton_alpha_40x40");
        
        var contextWrapper = new HBox() {
            Valign        = Align.Fill,
            Vexpand       = false,
            Halign        = Align.Fill,
            Hexpand       = true,
            MarginTop     = 15,
            MarginBottom  = 5
        };
        
        contextWrapper.PackStart(_label, false, false, 0);
        // The padding of 8 is added on each side of the help button, spacing it away from the
        // label.
        contextWrapper.PackStart(context, false, false, 8);

        // Input
        _input = new Entry {
            HeightRequest    = 22,
            Hexpand          = true,
            Vexpand          = false,
            Halign           = Align.Fill,
            Valign           = Align.Fill,
            HasFrame         = true,
            WidthChars       = 5
        };

        // Dispose
        _disposables.Add(_label);
        _disposables.Add(context);
        _disposables.Add(_input);

        Attach(contextWrapper, 0, 0, 1, 1);
        Attach(_input, 0, 1, 1, 1);
        ShowAll();

        SetupCss();
    }

    private void SetupCss() {
        // Label
        var cssProvider = new ThemedCssProvider();
        var cssValidTextBoxProvider = new ThemeCssProvider(ValidTextBoxStyleContent, null);

        _disposables.Add(cssProvider);
        _disposables.Add(cssValidTextBoxProvider);

        cssProvider.ThemeWidget(_label);
        // Themes the entry with the valid-class provider, passing the class name that the CSS rule
        // above targets.
        cssValidTextBoxProvider.ThemeWidget(_input, "valid", false);
             
    }

    private void SetupBindings() {
        _disposables.Add(_label.Localize("Actions.Callback_RunExternal_Arguments_Label"));
        _disposables.Add(_vm.AttachMethodUp(() => _vm.Arguments, vm => Update(vm)));

        _input.Changed += OnInputChanged;
        // The Changed handler is removed when _disposables is disposed, so edits made after
        // disposal no longer reach the view model.
        _disposables.Add(Disposable.Create(() => _input.Changed -= OnInputChanged));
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
    #region Event Handlers
        
    private void OnInputChanged(object o, EventArgs args) {
        // Each change assigns the entry's full current text, so clearing the entry sets Arguments
        // to an empty string.
        _vm.Arguments = _input.Text;
    }

    #endregion
}
