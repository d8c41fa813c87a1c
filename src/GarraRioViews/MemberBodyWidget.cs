using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Action = System.Action;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Viewports;
using GarraRio.GTK.Controls.Windows;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRioViews;

/// <summary>
/// Hosts a member's content view and can move that content into a full screen window and back.
/// </summary>
internal class MemberBodyWidget : Grid, IBodyView
{
    private readonly MemberBodyViewModel _vm;
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable _toDispose = [];
    private Widget? _content;
    private ViewportGridWindow? _fullScreenWindow;

    #region Construction & Destruction

    public MemberBodyWidget(MemberBodyViewModel vm)
    {
        _vm = vm;
        
        SetupView();
        SetupSubscriptions();
        _vm.Invalidate();
    }

    private void SetupView()
    {
        // Keeps a parent's ShowAll from overriding the visibility driven by IsVisible.
        NoShowAll = true;
        
        //If the view can be created, attach it 
        if (_viewLocator.CreateView(_vm.MemberContent.GetType(), _vm.MemberContent) is not Widget view)
            return;
        
        _content = view;
        Attach(view, 0, 0, 1, 1);
        
        _toDispose.Add(view);
    }

    private void SetupSubscriptions()
    {
        _toDispose.Add(_vm.AttachMethodUp(() => _vm.IsVisible, SetVisibility));
        _toDispose.Add(_vm.AttachMethodUp(() => _vm.ShouldFullscreen, SetFullScreen));
    }

    private void SetFullScreen(bool fullScreen)
    {
        // Only acts on a real state change, so repeated true or false values create no second
        // window and cause no double release.
        if (_fullScreenWindow == null && fullScreen)
        {
            SetFullScreen();
        }
        else if (_fullScreenWindow != null && !fullScreen)
        {
            LeaveFullScreen();
        }
    }

    #region Fullscreen

    /// <summary>
    /// Losing focus ends full screen, but only when the view model allows leaving.
    /// </summary>
    private void OnLeaveFullScreen(object? sender, EventArgs? e)
    {
        if (!_vm.LeaveFullscreen.CanExecute(null)) return;

        _vm.LeaveFullscreen.Execute(null);
    }

    private void SetFullScreen()
    {
        // Create maximized viewport grid and disable window decorations and spawn it to this views size.
        _fullScreenWindow = new ViewportGridWindow(true) { Deletable = false };
        _fullScreenWindow.FocusOutEvent += OnLeaveFullScreen;

        // figure out how far the viewport grid is off from the main window
        // where the top left corner of the top level is the origin
        var master = _content!.Toplevel as Window;
        // Window origin plus the content's placement within it gives the content's screen
        // position.
        var toplevelOrigin = master!.GetLocation(Gdk.Gravity.NorthWest);

        // where the width and height are in terms of the whole screen
        var placementPoint = _content.GetPlacementPoint();
        var paddedLocation = toplevelOrigin.Offset(placementPoint);
        var height = _content.AllocatedHeight;
        var width = _content.AllocatedWidth;

        // Content must be detached from this grid before the window can take it, since a widget
        // has one parent.
        Remove(_content);
        _fullScreenWindow.Add(_content);
        _fullScreenWindow.ShowAll();

        // given how much the window is off, move it to the right location and set the size to
        // the size were it to become maximised
        _fullScreenWindow.SetSizeRequest(width, height);
        _fullScreenWindow.Move(paddedLocation.X, paddedLocation.Y);
        
        _fullScreenWindow.Fullscreen();
    }

    private void LeaveFullScreen()
    {
        //Hide the fullscreen window.
        _fullScreenWindow!.Hide();
        // Unsubscribed before Remove so hiding and detaching cannot trigger a second leave.
        _fullScreenWindow.FocusOutEvent -= OnLeaveFullScreen;

        //Remove the view and re-add it
        _fullScreenWindow.Remove(_content!);
        Attach(_content!, 0, 0, 1, 1);

        //Dispose of the window.
        _fullScreenWindow.Dispose();
        //Null it.
        _fullScreenWindow = null;
    }

    #endregion

    #endregion

    #region Event Handlers
    
    /// <summary>
    /// Is fired when a body is shown.
    /// </summary>
    public event Action? BodyShown;

    private void SetVisibility(bool visibility)
    {
        Visible = visibility;

        // Raised on every visibility change, hide as well as show.
        BodyShown?.Invoke();
    }
    #endregion

    #region IBodyView

    int IBodyView.AllocatedHeight => base.AllocatedHeight;

    int IBodyView.AllocatedWidth => base.AllocatedWidth;

    #endregion

    #region Dispose
    protected override void Dispose(bool disposing)
    {
        //Dispose of managed resources
        if (disposing)
        {
            // Returns the content from any open full screen window so it is disposed with this
            // widget's other resources.
            SetFullScreen(false);

            _toDispose.Dispose();
        }

        //Let the base class handle its own disposing.
        base.Dispose(disposing);
    }
    #endregion
}
