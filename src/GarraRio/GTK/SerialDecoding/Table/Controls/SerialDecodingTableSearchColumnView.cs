/*
 * Wraps an auto-complete list box around a column-search view model and re-raises the name of each
 * non-null selected item through SelectedColumnChanged. The subscription made in the constructor
 * is kept in a composite disposable, which is released when the widget is disposed with disposing
 * true.
 */
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using GarraRio.GTK.Controls;
using System.Reactive.Disposables;
using GLib;
using Gtk;
using Velbebex.Services;
using Velbebex.Services.AutoCompleteListBox;
using System;


namespace GarraRio.GTK.SerialDecoding.Table.Controls;

public class SerialDecodingTableSearchColumnView : AutoCompleteListBox
{
  private readonly CompositeDisposable _compositeDisposable = new();


  public event Action<string>? SelectedColumnChanged;

  public SerialDecodingTableSearchColumnView(SerialDecodingTableSearchColumnViewModel vm) : base(vm)
  {
    // The callback receives vm.SelectedItem, and null items are skipped, so clearing the selection
    // raises no SelectedColumnChanged event.
    _compositeDisposable.Add(Velbebex.MVVM.Base.ViewModelBaseExtensions.AttachMethodUp<AutoCompleteListBoxListItem>(vm, () => vm.SelectedItem, item => { if (item != null) AutoCompleteSelected(item); }));
  }


  private void AutoCompleteSelected
    (AutoCompleteListBoxListItem selectedItem)
  {
    SelectedColumnChanged?.Invoke(selectedItem.Name);
  }


  protected override
    void Dispose
    (
      bool
        disposing
    )
  {
    if (disposing)
    {
      _compositeDisposable.Dispose();
    }

    base.Dispose(disposing);
  }
}
