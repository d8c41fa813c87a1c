using System;
using System.Reactive.Disposables;
using Gtk;

namespace GarraRioViews
{
  /// <summary>
  /// This extends GTK's Button with the ability
  /// to dispose added objects together with
  /// the button itself
  /// </summary>
  internal sealed class DisposableButton : Button
  {
    #region Variables

    private readonly CompositeDisposable _observerList;

    #endregion

    #region Constructor

    public DisposableButton()
    {
      this._observerList = new CompositeDisposable();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Adds the specified disposable.
    /// </summary>
    /// <param name="disposable">The disposable.</param>
    public void AddDisposable(IDisposable disposable)
    {
      this._observerList.Add(disposable);
    }

    /// <summary>
    /// This function disposes all the added items together
    /// with the base class
    /// </summary>
    public void DisposeResources()
    {
      this._observerList?.Dispose();

      base.Dispose();
    }

    #endregion
  }
}
