/*
 * Shows one selectable sound as a themed button whose caption is the sound's localized name. A
 * click goes to the view model's Select command. Changes of the view model's IsSelected are copied
 * onto the button's selected state. The constructor builds the controls, then the bindings, and
 * then calls Invalidate on the view model.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.Actions.Callbacks.Options.Sounds;

public class SoundPreferenceItemView : Grid {

    #region Private Fields

    private readonly SoundPreferenceItemViewModel _vm;
    /// <summary>
    /// Assigned in the constructor before SetupControls runs, because SetupControls adds to it
    /// straight away.
    /// </summary>
    private readonly CompositeDisposable _disposables;

    // Controls 
    private FixedSizedTextBox     _content;
    private ThemedGridButton      _button;

    #endregion

    #region Constructors

    public SoundPreferenceItemView(SoundPreferenceItemViewModel vm) {
        _vm           = vm;
        _disposables  = new CompositeDisposable();

        // Setup the Ui 
        SetupControls();
        SetupBindings();

        // Percolate the inner VM changes up as this is the VM container
        _vm.Invalidate();
    }

    #endregion

    #region Methods

    private void SetupControls() {
        // Container
        _button = new ThemedGridButton(false) {
            HeightRequest     = 22,
            Valign            = Align.Center,
            Halign            = Align.Fill,
            Hexpand           = true,
            Rounded           = true,
            Bordered          = true
        };

        _button.StyleContext.AddClass("ptib_normal");

        // Title
        _content = new FixedSizedTextBox() {
            Valign      = Align.Center,
            Halign      = Align.Fill,
            Hexpand     = false,
            Vexpand     = false,
            Ellipsize   = Pango.EllipsizeMode.Middle,
            CropText    = true,
            MaxFontSize = FontSizeVariables.MediumFontSize,
            MarginLeft  = 4
        };

        // The text box is the button's only content, so the caption fills the whole button face.
        _button.ContentGrid.Add(_content);

        // Dispose
        _disposables.Add(_button);
        _disposables.Add(_content);

        Attach(_button, 0, 0, 1, 1);
        ShowAll();
    }

    private void SetupBindings() {
        // Respond to selection change
        _disposables.Add(_vm.AttachMethodUp(() => _vm.IsSelected, IsSelectedChanged));

        // Forward selection events to the VM
        _disposables.Add(_button.AttachObserver(_vm.Select));

        // Content label
        _content.LocalizeContentText(_vm.SoundName);
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            // Disposing ends both the IsSelected subscription and the click observer, so a
            // disposed item stops reacting to either.
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Event Handlers

    private void IsSelectedChanged(bool isSelected) {
        // Copies the view model's value onto the button; this is the only place in this view that
        // sets IsSelected.
        _button.IsSelected = isSelected;
    }

    #endregion
}
