/*
 * A top-level title window that serves as a popup. The constructor copies title-bar options, close
 * behavior, confirmation settings and positions from the popup settings, and it binds or localizes
 * the title. It also subscribes to the window's own Shown and Closed events to keep IsClosed
 * current. Body swaps the window's single child widget. The lock, minimize and restore methods
 * forward to the title bar only when the matching capability allows it. On disposal, the title
 * subscriptions are released and the window is closed if it is still open.
 */
using System;
using System.Linq.Expressions;
using Gtk;
using GarraRio.GTK.Controls.Windows;
using GarraRio.GTK.Helpers.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.Services.PopupService;
using GarraRioViews;
using System.Runtime.CompilerServices;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Helpers.PopupService;

using Action = System.Action;

public class PopupWindow : VelbebexTitleWindow, IPopupWindow, IPopupSize
{
    private bool hasPointer;
    private IPopupPosition? pointerTip;
    /// <summary>
    /// An identity generated once for each instance.
    /// </summary>
    private readonly Guid guid = Guid.NewGuid();
    private Action? opened;
    private bool closePopsDown;
    private bool isClosed;
    private bool canSelect;
    private readonly bool isSelected = false;
    private Action? grabbed;
    private Action? released;
    /// <summary>
    /// Holds the title localization binding so that Dispose can release it.
    /// </summary>
    private readonly CompositeDisposable subscriptions = new();

    /// <summary>
    /// Wraps an existing native handle, and no popup settings are applied.
    /// </summary>
    public PopupWindow(nint raw) : base(raw)
    {
    }

    public PopupWindow(IPopupSettings settings) : base(WindowType.Toplevel)
    {
        // This is null for plain settings, so only the bindable kind can supply a localization
        // binder.
        BindablePopupSettings? s = settings as BindablePopupSettings;

        HasPointer = settings.HasPointer;
        PointerTip = settings.PointerTip;

        HasTitleBar = settings.HasTitleBar;
        CanPopOut = settings.CanPopOut;

        string title = settings.Title;

        // A localization binder takes precedence, then a resource id localized through Localize,
        // and otherwise the literal title is used.
        if (settings.TitleIsResourceId || s?.LocalizationBinder is not null)
        {
            if (s?.LocalizationBinder is not null)
            {
                // The binder receives this window and an expression naming Title, and the
                // disposable it returns is kept until Dispose.
                subscriptions.Add(s.LocalizationBinder.Invoke(this, (Expression<Func<object>>)(() => Title)));
            }
            else
            {
                subscriptions.Add(this.Localize(() => Title, (string)settings.Title));
            }
        }
        else
        {
            Title = title;
        }

        CanClose = settings.CanClose;

        ClosePopsDown = settings.ClosePopsDown;

        CanSelect = settings.CanSelect;

        CanGrab = settings.CanGrab;

        CanLock = settings.CanLock;

        CanMinimize = settings.CanMinimize;

        confirmOnClose = settings.AreYouSure;
        confirmationMessage = settings.AreYouSureResourceId;
        hasCloseConfirmation = settings.AreYouSureDisplayAgain;
        popupIdentifier = settings.PopupIdentifiers;
        isPopupOpen = settings.KeepWindowRightAligned;
        popupPositions = settings.Positions;

        // Subscribes the window to every Gdk event type.
        AddEvents((int)Gdk.EventMask.AllEventsMask);

        // These handlers on the window's own events are removed again in Dispose.
        Closed += HandleClosed;
        Shown += HandleOpened;

    }

    /// <summary>
    /// IsClosed is reset on each show, so a window reopened after closing reports as open again
    /// before Opened is raised.
    /// </summary>
    private void HandleOpened(object? sender, EventArgs e)
    {
        IsClosed = false;
        opened?.Invoke();
    }

    private void HandleClosed()
    {
        IsClosed = true;
    }

    /// <summary>
    /// Width and Height read the current allocation, so they reflect the real size only after the
    /// window has been allocated.
    /// </summary>
    public int Width => Allocation.Width;

    public int Height => Allocation.Height;

    public bool HasPointer
    {
        get => hasPointer;
        set => hasPointer = value;
    }

    public IPopupPosition? PointerTip
    {
        get => pointerTip;
        set => pointerTip = value;
    }

    public Guid Guid => guid;

    public new object? Body
    {
        get => base.Body;
        set
        {
            // The current child is removed first, because the window holds a single child.
            if (base.Body is not null)
            {
                Remove(base.Body);
            }

            UpdateAllocation();

            Add(value as Widget);
        }
    }

    public event Action Opened
    {
        add => opened += value;
        remove => opened -= value;
    }

    public bool ClosePopsDown
    {
        get => closePopsDown;
        set => closePopsDown = value;
    }

    public bool IsClosed
    {
        get => isClosed;
        set => isClosed = value;
    }

    public bool CanSelect
    {
        get => canSelect;
        set => canSelect = value;
    }

    public bool IsSelected => isSelected;

    public event Action Grabbed
    {
        add => grabbed += value;
        remove => grabbed -= value;
    }

    public event Action Released
    {
        add => released += value;
        remove => released -= value;
    }

    public void MoveBy(int x, int y)
    {
        base.MoveBy(x, y);
    }

    /// <summary>
    /// The move uses the window's current gravity.
    /// </summary>
    public void MoveTo(int x, int y)
    {
        Move(x, y);
    }

    public void Relocate()
    {
    }
    public void LockOn()
    {
        // Locking happens only when CanLock is set.
        if (!CanLock)
        {
            return;
        }

        TitleBarOnLocked(true);
    }
    public void LockOff()
    {
        // Unlocking proceeds if locking is allowed or the window is already locked.
        if (!(CanLock || IsLocked))
        {
            return;
        }

        TitleBarOnLocked(false);
    }
    public void Minimize()
    {
        // Minimizing happens only when CanMinimize is set.
        if (!CanMinimize)
        {
            return;
        }

        TitleBarOnMinimize();
    }
    public void Restore()
    {
        // Restoring proceeds if minimizing is allowed or the window is already minimized.
        if (!(CanMinimize || IsMinimized))
        {
            return;
        }

        TitleBarOnRestore();
    }

    protected override void Dispose(bool disposing)
    {
        // Subscriptions are released first. If the window is still open it is then closed with
        // Close(true), and only after that call are its own Shown and Closed handlers detached.
        if (disposing)
            subscriptions.Dispose();

        if (disposing)
        {
            if (!IsClosed)
            {
                Close(true);
            }
            Shown -= HandleOpened;
            Closed -= HandleClosed;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// An explicit interface member that forwards to the base window's Maximize.
    /// </summary>
    void IPopupWindow.Maximize()
    {
        base.Maximize();
    }
}
