/*
 * A GTK Layout whose single child is a vertical box. A scrolling ThemedSlider holding the given
 * container fills the top, and an optional footer widget is packed at the bottom. On every size
 * allocation, ForceResize caps the top area's height request to what the allocation leaves after
 * the footer, so long content scrolls inside the slider. SliderVisible and FooterVisible store
 * their flags and show or hide the two areas.
 */
using Gtk;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRioViews;

/// <summary>
/// Layout with a scrollable child area and an optional hide/showable container at the bottom.
/// </summary>
internal sealed class SliderLayout : Layout
{
    private readonly CompositeDisposable _disposable;
    private readonly Widget _bottomContainer;
    private readonly IContainerHost<ThemedSlider> _containerHost;
    private VBox _mainMenuChildView;
    private bool _isChildVisible;
    private bool _isBottomButtonShowing;
    private Container _child;

    public SliderLayout(Container child, Widget container, IContainerHost<ThemedSlider> containerHost = null) :
        base(null, null)
    {
        _child = child;
        _bottomContainer = container;
        _containerHost = containerHost;
        _disposable = new CompositeDisposable();
        Init();
        // The layout has no parent yet, so this call returns at once. The real sizing happens in
        // OnSizeAllocated.
        ForceResize();
    }

    private bool HasBottomContainer => _bottomContainer != null;

    private void Init()
    {
        VBox vBox = new VBox
        {
            Vexpand = true,
            Valign = Align.Fill,
            Hexpand = true,
            Halign = Align.Fill
        };
        Widget subView = CreateMainMenuChildView();
        vBox.PackStart(subView, true, true, 0);

        if (_bottomContainer != null)
        {
            vBox.PackEnd(_bottomContainer, false, false, 0);
        }

        base.Add(vBox);

        // These setters use the child view and the footer built above, so they must run after
        // CreateMainMenuChildView.
        SliderVisible = true;
        FooterVisible = true;
    }

    private Widget CreateMainMenuChildView()
    {
        _mainMenuChildView = new VBox
        {
            Hexpand = true,
            Halign = Align.Fill
        };

        var scrolledWindow = new ThemedSlider(true)
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Fill,
            Vexpand = true,
            MarginRight = 1
        };
        scrolledWindow.Add(_child);
        _disposable.Add(scrolledWindow);

        if (_containerHost != null)
        {
            // The host is given the slider itself, not the child container.
            _containerHost.HostContainer = scrolledWindow;
        }

        _mainMenuChildView.PackStart(scrolledWindow, true, true, 0);

        return _mainMenuChildView;
    }

    protected override void OnSizeAllocated(Gdk.Rectangle rectangle)
    {
        ForceResize(rectangle);
        base.OnSizeAllocated(rectangle);
    }

    private void ForceResize()
    {
        ForceResize(Allocation);
    }

    private void ForceResize(Gdk.Rectangle rectangle)
    {
        if (Parent == null)
        {
            return;
        }
        int constrainedContainerHeight;
        int containerHeight;
        if (HasBottomContainer)
        {
            // GetPreferredHeight yields the minimum height and then the natural height; only the
            // footer's minimum is used.
            _bottomContainer.GetPreferredHeight(out constrainedContainerHeight, out _);
        }
        else
        {
            constrainedContainerHeight = 0;
        }

        containerHeight = rectangle.Height - constrainedContainerHeight;
        _child.GetPreferredHeight(out int untruncatedChildViewHeight, out _);
        // With an allocation of 600 and a footer minimum of 80, 520 remains. A child wanting 300
        // gets 300, while one wanting 900 is capped at 520 and scrolls.
        int childViewHeight = System.Math.Min(untruncatedChildViewHeight, containerHeight);

        if (HasBottomContainer)
        {
            _bottomContainer.HeightRequest = constrainedContainerHeight;
        }

        _mainMenuChildView.HeightRequest = childViewHeight;
    }

    public bool SliderVisible
    {
        get
        {
            return _isChildVisible;
        }
        set
        {
            _isChildVisible = value;
            if (value == true)
            {
                _mainMenuChildView.ShowAndEnableShowAll();
            }
            else
            {
                _mainMenuChildView.HideAndDisableShowAll();
            }
        }
    }

    public bool FooterVisible
    {
        get
        {
            return _isBottomButtonShowing;
        }
        set
        {
            _isBottomButtonShowing = value;
            // Without a footer, only the flag changes.
            if (_bottomContainer != null)
            {
                _bottomContainer.Visible = value;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposable.Dispose();
        }

        base.Dispose(disposing);
    }
}
