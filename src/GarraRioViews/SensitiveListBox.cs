/*
 * Operator picker for a filter row: an AutoCompleteListBox with its filter and add/remove controls
 * switched off. Its Sensitive flag tracks the view model's IsVisible, so the box stays on screen
 * and is only greyed out. The single subscription is released in Dispose.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Pango;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options;
using Cl = Velbebex.Common.Localisation;
using Ct = Velbebex.Common.Types;
using System.IO.IsolatedStorage;
using Velbebex.ViewModels.Controls;
using GarraRio.GTK.Helpers.Extensions;
using System.Reactive.Subjects;

namespace GarraRioViews;
/*==Class==*/
internal sealed class SensitiveListBox : AutoCompleteListBox
{
    private readonly CompositeDisposable _disposable = new ();
    /// <summary>
    /// The operator box starts insensitive until the view model's IsVisible enables it.
    /// </summary>
    public SensitiveListBox(Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options.SerialDecodingFilterOperatorViewModel vm)
        : base(vm, showFilter: false, showAddRemove: false)
    {
        Sensitive = false;
        HeightRequest = 22;
        // Each later IsVisible change reaches VisibilityChanged through this subscription, which
        // _disposable owns.
        _disposable.Add(Velbebex.MVVM.Base.ViewModelBaseExtensions.AttachMethodUp<bool>(vm, () => vm.IsVisible, VisibilityChanged));
        // Applies the current IsVisible straight away, so the box does not remain insensitive when
        // the value was already true before the subscription.
        VisibilityChanged(vm.IsVisible);
    }
    private void VisibilityChanged(bool value)
    => Sensitive = value;
    /*==Methods - Dispose==*/
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }
        base.Dispose(disposing);
    }
}
