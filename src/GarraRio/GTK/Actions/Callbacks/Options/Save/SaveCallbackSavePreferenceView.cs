/*
 * Lets the user pick the save callback's save preference from a horizontal row of choices under a
 * localized label. MultiStateListRow receives the view model, selectors for the current
 * SavePreference and the available SavePreferenceChoices, and a localization key pattern with a
 * {0} placeholder. CSS is applied to the label before ShowAll. Every widget, provider and
 * subscription is released in Dispose.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Actions.Callbacks.Options.Save;

public class SaveCallbackSavePreferenceView : Grid {
        
    #region Private Fields
    
    /// <summary>
    /// Shared with the row control, which reads SavePreference and SavePreferenceChoices through
    /// the selectors passed in SetupControls.
    /// </summary>
    private readonly SaveCallbackSavePreferenceViewModel _vm;
    private readonly CompositeDisposable _disposables = new();
    
    // Controls
    private Label                                                                    _label;
    private MultiStateListRow<SaveCallbackSavePreferenceViewModel> _input;

    #endregion

    #region Constructors

    public SaveCallbackSavePreferenceView(SaveCallbackSavePreferenceViewModel vm) {
        _vm = vm;
        
        // Setup the Ui 
        SetupControls();
        SetupBindings();
    }

    #endregion

    #region Methods

    private void SetupControls() {
        // Label
        _label = new Label() {
            Halign       = Align.Start,
            MarginTop    = 15,
            MarginBottom = 5
        };
        _disposables.Add(_label);    
         
        // Multi State
        const MultiStateListOrientation orientation = MultiStateListOrientation.Horizontal;

        // Passed as null to the row (its button factory), so it builds its default buttons.
        Func<int, string, bool, bool, MultiStateListItem> isSelectedFunc = null;
        
        _input = new MultiStateListRow<SaveCallbackSavePreferenceViewModel>(
            _vm,
            vm => vm.SavePreference,
            vm => vm.SavePreferenceChoices,
            "Actions.Callback_Save_SavePreference_{0}",
            null,
            orientation,
            isSelectedFunc) {
            
            Halign       = Align.Fill,
            Valign       = Align.Start,
            RowHeight    = 22
        };
        
        _disposables.Add(_input);
        
        this.Attach(_label, 0, 0, 1, 1);
        this.Attach(_input, 0, 1, 1, 1);

        SetupCss();
        
        ShowAll();
    }

    /// <summary>
    /// General widget CSS
    /// </summary>
    private void SetupCss() {
        var cssProvider = new ThemedCssProvider();
        _disposables.Add(cssProvider);
        cssProvider.ThemeWidget(_label);
    }

    private void SetupBindings() {
        _disposables.Add(_label.Localize("Actions.Callback_Save_SavePreferenceLabel"));
    }

    /// <summary>
    /// Only the managed path releases _disposables; when disposing is false, just the base cleanup
    /// runs.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing) {
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }

	#endregion
}
