/*
 * Shows one serial-decoding field as a toggle button whose label and pressed state follow the view
 * model. The constructor first lays out the button. It then subscribes Enabled to ToggleSelected
 * and Name to Label, and links the button to the view model's ToggleEnabled. Invalidate is called
 * only after that. Every subscription is held in one CompositeDisposable that Dispose(true)
 * releases.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Cairo;
using Gdk;
using Gtk;
using Pang = Pango;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using GarraRio.GTK.Controls;
using GarraRioViews;
using Cl = Velbebex.Common.Localisation;
using Ct = Velbebex.Common.Types;

namespace GarraRio.GTK.SerialDecoding.Table.Controls.Fields;
/*==Class==*/
public class SerialDecodingFieldItemView : ToggleFixedTextButton
{
    #region Properties
    private readonly SerialDecodingFieldItemViewModel _vm;
    /// <summary>
    /// Holds both property subscriptions and the ToggleEnabled link so they end with the widget
    /// rather than outliving it on the view model.
    /// </summary>
    private readonly CompositeDisposable _disposable = new ();
    #endregion
    #region Constructors
    public SerialDecodingFieldItemView(SerialDecodingFieldItemViewModel vm)
        : base(false, true)
    {
        _vm = vm;
        Initialise();
        InitialiseView();
        // Runs after InitialiseView, so every subscription already exists when the view model is
        // invalidated.
        vm.Invalidate();
    }
    #endregion
    #region Methods - Initialise
    private void Initialise()
    {
        Hexpand          = true;
        Vexpand          = true;
        Halign           = Align.Fill;
        Valign           = Align.Fill;
        // 100 by 22 pixels is only the requested minimum; Hexpand, Vexpand and the Fill alignments
        // let the parent stretch the button beyond it.
        HeightRequest    = 22;
        WidthRequest     = 100;
        // The label text may scale anywhere between the extra-small font size and the fixed-text
        // maximum.
        MaxFontSize      = FontSizeVariables.FixedTextMaxFontSize;
        MinFontSize      = FontSizeVariables.ExtraSmallFontSize;
        this.ShowAll();
    }

    private void InitialiseView()
    {
        var attachedViewEnabled = _vm.AttachMethodUp(() => _vm.Enabled,
                                                     ItemEnabled);
        _disposable.Add(attachedViewEnabled);
        var attachedViewName = _vm.AttachMethodUp(() => _vm.Name,
                                                  ItemNameChanged);
        _disposable.Add(attachedViewName);
        _disposable.Add(this.AttachObserver(_vm.ToggleEnabled));
    }
    #endregion
    #region Methods - Dispose
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion
    #region Methods - Event
    /// <summary>
    /// Pushes the view model's Enabled value into the button's pressed state, so the toggle mirrors
    /// the model rather than holding its own state.
    /// </summary>
    private void ItemEnabled(bool isEnabled)
    => ToggleSelected(isEnabled);
    private void ItemNameChanged(string name)
    => Label = name;
    #endregion
}
