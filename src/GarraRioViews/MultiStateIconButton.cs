/*
 * A themed grid button that shows one text-based image at a time and caches one image per text.
 * All images are stacked in the same grid cell. SelectIcon hides the others, then reuses or
 * creates the image for the requested text and makes it current. OnStateChanged maps the button's
 * GTK state onto the current image's state, and SelectIcon calls it too, so a newly current image
 * matches the button.
 */
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Base;
using GarraRio.GTK.Controls;

namespace GarraRioViews;

internal sealed class MultiStateIconButton : ThemedGridButton
{
    private CachedThemedImage _iconWithoutText;
    private readonly string _defaultButtonText;
    private readonly bool _verticalText;
    /// <summary>
    /// Keyed by button text using case-sensitive ordinal comparison. The default text is the first
    /// entry, so it must not be null.
    /// </summary>
    private readonly Dictionary<string, CachedThemedImage> iconsByKey = new Dictionary<string, CachedThemedImage>();
    private readonly int _width;
    private readonly int _height;

    public MultiStateIconButton(string defaultButtonText, bool verticalText, int width, int height)
        : base(false, Align.Center, Align.Center)
    {
        _defaultButtonText = defaultButtonText;
        _verticalText = verticalText;
        _width = width;
        _height = height;
        Init();
    }

    private void Init()
    {
        WidthRequest = _width;
        HeightRequest = _height;
        Relief = ReliefStyle.None;
        Valign = Align.Fill;
        Halign = Align.Fill;
        CanFocus = false;
        FocusOnClick = false;
        _iconWithoutText = new CachedThemedImage(_defaultButtonText, _verticalText, _width, _height);
        iconsByKey.Add(_defaultButtonText, _iconWithoutText);
        Disposable.Add(_iconWithoutText);
        ContentGrid.Attach(_iconWithoutText, 0, 0, 1, 1);
    }

    protected override void OnStateChanged(StateType previous_state)
    {
        // Only the currently shown icon follows state changes; an icon shown again is given the
        // button's state when it is selected.
        switch (State)
        {
            case StateType.Normal:
                CurrentIcon.CurrentState = ThemedIconState.Normal;
                break;
            case StateType.Active:
                CurrentIcon.CurrentState = ThemedIconState.Selected;
                break;
            case StateType.Prelight:
                CurrentIcon.CurrentState = ThemedIconState.Prelight;
                break;
            case StateType.Insensitive:
                CurrentIcon.CurrentState = ThemedIconState.Disabled;
                break;
        }

        base.OnStateChanged(previous_state);
    }

    /// <summary>
    /// Returns the image that SelectIcon made current, which starts as the default one.
    /// </summary>
    protected CachedThemedImage CurrentIcon => _iconWithoutText;

    /// <summary>
    /// Shows the icon for the given text and hides all others. The icon is created if it does not already exist.
    /// </summary>
    public void SelectIcon(string buttonText)
    {
        // All other icons are hidden first, and an existing icon is then made visible and current.
        foreach (var key in iconsByKey.Keys.Where(x => !x.Equals(buttonText)))
        {
            iconsByKey[key].Visible = false;
        }

        if (iconsByKey.ContainsKey(buttonText))
        {
            _iconWithoutText = iconsByKey[buttonText];
            _iconWithoutText.Visible = true;
            OnStateChanged(State);
            return;
        }

        // A new image takes the current image's requested size, so every image keeps the size of
        // the first one.
        var oldWidth = _iconWithoutText.WidthRequest;
        var oldHeight = _iconWithoutText.HeightRequest;
        
        _iconWithoutText = new CachedThemedImage(buttonText, _verticalText, oldWidth, oldHeight)
        {
            Visible = true,
            NoShowAll = true
        };
        // The image is attached to the same cell as the others, so visibility alone decides which
        // one is seen.
        ContentGrid.Attach(_iconWithoutText, 0, 0, 1, 1);
        iconsByKey.Add(buttonText, _iconWithoutText);
        Disposable.Add(_iconWithoutText);
        OnStateChanged(State);
        _iconWithoutText.QueueDraw();
    }
}
