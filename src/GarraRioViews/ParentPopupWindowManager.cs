/*
 * Manages a parent popup window and its child popups for the popup manager base. It wires the
 * parent's focus-out and pop-out events and each sub-popup's Closed event, builds the pop-in
 * button, and forwards clicks to the base class handlers. Child popups added through AddChild
 * become transient for the parent and are tracked with their close callbacks, and while any are
 * tracked, the parent losing focus does not dismiss it. When a popup body is disposed, this is
 * reported through WidgetDisposed.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Gtk;
using Action = System.Action;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.PopupService;
using GarraRio.GTK.Interfaces;
using Velbebex.MVVM.GTK;
using Velbebex.Services.PopupService;

namespace GarraRioViews;

internal sealed class ParentPopupWindowManager : PopupWindowManagerBase, IParentPopupManager
{
    /// <summary>
    /// The backing delegate for WidgetDisposed.
    /// </summary>
    private event Action<Widget>? popupBodyBuilder;

    /// <summary>
    /// Maps each child popup to the exact delegate attached to its Closed event, so that
    /// ChildClosed can detach that same delegate.
    /// </summary>
    private Dictionary<IPopupWindow, Action> openPopups = new();

    public ParentPopupWindowManager(PopupSettingsBase settings, Func<object> func) : base(settings, func) { }

    public event Action<Widget> WidgetDisposed
    {
        add => popupBodyBuilder += value;
        remove => popupBodyBuilder -= value;
    }

    protected override void HookUpEvents(IPopupWindow popup, bool isParent)
    {
        // Only PopupWindow instances are supported, and any other popup throws.
        if (popup is not PopupWindow gtkPopup)
        {
            throw new NullReferenceException();
        }

        // The parent gets focus and pop-out handlers, while any other popup gets only a Closed
        // handler.
        if (isParent)
        {
            gtkPopup.FocusOutEvent += ParentFocus;

            gtkPopup.PoppedOut += HandlePopOutClick;

            return;
        }

        popup.Closed += SubPopupClosed;
    }

    protected override void DisposeEvents(IPopupWindow popup, bool isParent)
    {
        // This mirrors HookUpEvents and needs the same isParent value to remove the handlers added
        // there.
        if (popup is not PopupWindow gtkPopup)
        {
            throw new NullReferenceException();
        }

        if (isParent)
        {
            gtkPopup.FocusOutEvent -= ParentFocus;

            gtkPopup.PoppedOut -= HandlePopOutClick;

            return;
        }

        popup.Closed -= SubPopupClosed;
    }

    public void AddChild(IPopupWindow popup)
    {
        PopupWindow? child = popup as PopupWindow;

        if (child is not null)
        {
            // The child stays above the parent window until ChildClosed clears this link.
            child.TransientFor = (PopupWindow)Window!;
        }

        Action action = () => ChildClosed(child!);

        // Adding a popup again replaces its stored delegate, so the map keeps a single entry for
        // it.
        if (!openPopups.ContainsKey(popup))
        {
            openPopups.Add(popup, action);
        }
        else
        {
            openPopups[popup] = action;
        }

        popup.Closed += openPopups[popup];
    }

    /// <summary>
    /// Detaches the stored delegate, forgets the child, clears its transient parent and brings the
    /// parent window forward.
    /// </summary>
    private void ChildClosed(PopupWindow child)
    {
        if (openPopups.ContainsKey(child))
        {
            child.Closed -= openPopups[child];
            openPopups.Remove(child);
        }

        child.TransientFor = null;

        ((PopupWindow)Window!)?.Present();
    }

    protected override object PopInButtonFactory()
    {
        const int imageSize = 24;

        ThemedImageButton popInButton = new("IconsImages.pop_down_alpha_16x16", false, imageSize, imageSize, Align.Center, Align.Center);
        // The button's allocation is fixed at 24 by 24 pixels from the origin.
        popInButton.SetAllocation(new(0, 0, imageSize, imageSize));
        popInButton.Clicked += PopInClick;

        return popInButton;
    }

    protected override void DisposePopInButtonView(object view)
    {
        // Resources are disposed only when the view is an EventBox that holds a DisposableButton.
        if (view is not EventBox eventBox)
        {
            return;
        }

        (eventBox.Child as DisposableButton)?.DisposeResources();
    }

    protected override void DisposePopupBodyView(object view)
    {
        if (view is not Widget widget)
        {
            return;
        }

        // Subscribers receive the widget being disposed.
        popupBodyBuilder?.Invoke(widget);
    }

    /// <summary>
    /// The public entry that opens the popup, and PopupService calls it with a null sender and null
    /// args.
    /// </summary>
    public void OnParentClick(object? sender, EventArgs args)
    {
        HandleParentClick();
    }

    private void ParentFocus(object? sender, EventArgs args)
    {
        // The parent is dismissed on focus loss only when no child popup is tracked.
        if (openPopups.Count == 0)
        {
            HandleDismissClick();
        }
    }

    private void PopInClick(object? sender, EventArgs args)
    {
        HandlePopInClick();
    }

    public void OnCloseClick()
    {
        HandleCloseClick();
    }

    private void SubPopupClosed()
    {
        // A sub-popup closing raises ClosedOrDismissed and then closes this popup as well.
        ClosedOrDismissed?.Invoke();

        HandleCloseClick();
    }
}
