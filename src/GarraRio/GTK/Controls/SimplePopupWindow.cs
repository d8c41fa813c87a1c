/*
 * A horizontal box that shows its PopupBody grid in a popup window placed beneath itself, through
 * the resolved popup service. ShowPopup builds the placement settings, sizes the returned window,
 * hooks its key and focus events, themes it and raises PopupVisibilityChanged. ClosePopup unhooks
 * those events, pops the window down and raises the event again. _isOpen is the shared guard, so a
 * repeated show or close does nothing. The IPopupParent members report root-window coordinates of
 * OriginWidget, which falls back to this box.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers.PopupService;
using Velbebex.MVVM.IoC;
using Velbebex.Services;
using Velbebex.Services.PopupService;
using GarraRioViews;

namespace GarraRio.GTK.Controls;

public abstract class SimplePopupWindow : Box, IPopupParent
{
    private readonly IPopupService _popupService = VelbebexIoC.Default.Resolve<IPopupService>();
    private bool _isOpen;
    private Widget _originWidget;
    private PopupWindow _popup;
    private CompositeDisposable _disposables = new();
    private readonly Grid _popupBody;
    /// <summary>
    /// A size request of -1 leaves the popup's size unset, so GTK uses its natural size unless a
    /// subclass sets WindowWidthRequest or WindowHeightRequest before ShowPopup.
    /// </summary>
    private int _width = -1;
    private int _height = -1;
    private Action<bool> _popupVisibilityChanged;

    protected SimplePopupWindow() : base(Orientation.Horizontal, 0)
    {
        _popupBody = new Grid();
    }

    protected Widget OriginWidget
    {
        get => _originWidget ?? this;
        set => _originWidget = value;
    }

    protected Grid PopupBody => _popupBody;
    protected int WindowWidthRequest
    {
        get => _width;
        set => _width = value;
    }
    protected int WindowHeightRequest
    {
        get => _height;
        set => _height = value;
    }

    protected bool PopupOpen => _isOpen;

    protected event Action<bool> PopupVisibilityChanged
    {
        add => _popupVisibilityChanged += value;
        remove => _popupVisibilityChanged -= value;
    }

    const string PopupTheme = @"
.popup
{
  -Gtkwindow-child-displacement-x: 5px;
  -GtkWindow-child-displacement-y: 5px;
  border: 1px solid {{DialogBorderColor}};
  background-color: {{DialogBackgroundColor}};
}";

    #region IPopupParent Members

    public int Left => Right + OriginWidget.AllocatedWidth;

    public int Right
    {
        // When this box has no GDK window of its own, the origin widget's allocation offset is
        // added before Window.GetRootCoords converts the point to root coordinates.
        get
        {
            var x = 0;
            var y = 0;
            if (!HasWindow)
            {
                x += OriginWidget.Allocation.X;
                y += OriginWidget.Allocation.Y;
            }

            Window.GetRootCoords(x, y, out x, out y);
            return x;
        }
    }

    public int Top
    {
        get
        {
            var x = 0;
            var y = 0;
            if (!HasWindow)
            {
                x += OriginWidget.Allocation.X;
                y += OriginWidget.Allocation.Y;
            }

            Window.GetRootCoords(x, y, out x, out y);
            return y;
        }
    }

    public int Bottom => Top + OriginWidget.AllocatedHeight;

    #endregion IPopupParent Members

    protected void ShowPopup()
    {
        if (_isOpen || PopupBody == null)
        {
            return;
        }

        var settings = new BindablePopupSettings
        {
            Positions = new List<IPopupPosition>
                {
                    new PopupPosition(this, 0){ChildRelation = PopupRelation.TopLeft, ParentRelation = PopupRelation.BottomLeft}
                },
            HasTitleBar = false,
            CanPopOut = false
        };
        _popup = _popupService.ShowPopupWindow(PopupBody, settings) as PopupWindow;
        // The service's result is cast. Anything that is not a PopupWindow leaves the state
        // closed, with no handlers attached and no event raised.
        if (_popup == null)
        {
            return;
        }
        _popup.WidthRequest = WindowWidthRequest;
        _popup.HeightRequest = WindowHeightRequest;
        _isOpen = true;
        _popup.KeyPressEvent += Window_KeyPressEvent;
        _popup.FocusOutEvent += Window_FocusOutEvent;
        var lines = new ThemeCssProvider(PopupTheme, null);
        lines.ThemeWidget(_popup, "popup");

        // The delegate is copied to a local before the null check, so the check and the invoke use
        // the same snapshot.
        var popupVisibilityChanged = _popupVisibilityChanged;
        popupVisibilityChanged?.Invoke(_isOpen);

        _disposables.Add(lines);
    }

    protected bool ClosePopup()
    {
        // The _isOpen check ensures _popup is used here only after a ShowPopup that succeeded.
        if (!_isOpen)
        {
            return false;
        }

        _popup.FocusOutEvent -= Window_FocusOutEvent;
        _popup.KeyPressEvent -= Window_KeyPressEvent;
        _popupService.PopDown(_popup);
        _isOpen = false;

        var popupVisibilityChanged = _popupVisibilityChanged;
        popupVisibilityChanged?.Invoke(_isOpen);

        return true;
    }

    [GLib.ConnectBefore]
    private void Window_KeyPressEvent(object sender, KeyPressEventArgs args)
    {
        if ((int)args.Event.Key == 0xFF0D) // Return key pressed
        {
            ClosePopup();
        }
    }
    private void Window_FocusOutEvent(object sender, FocusOutEventArgs args)
    {
        // The focus-out event is marked handled only when this call actually closed the popup.
        args.RetVal = ClosePopup();
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
