/*
 * Shows one of two themed images stacked in the same grid cell and switches between them as the
 * enabled flag or the widget's sensitivity changes. OnStateChanged picks the visible image and
 * maps the GTK widget state onto that image's icon state. Setting IsEnabled runs OnStateChanged
 * again.
 */
using System;
using Gtk;
using Align = Gtk.Align;

namespace GarraRio.GTK.Controls.Themed
{
  public class EnablingButton : ThemedButton
  {
    private readonly ThemedImage _disabledImage;
    private readonly ThemedImage _enabledImage;

    private bool _isEnabled;

    /// <summary>
    /// If either mask id is null, ArgumentNullException is thrown before any widget is built.
    /// </summary>
    public EnablingButton(string disabledMaskId, string enabledMaskId, bool isInverted, int imageWidth, int imageHeight)
      : base(isInverted)
    {
      // NoShowAll stops the ShowAll at the end from making both images visible, so OnStateChanged
      // alone decides which one shows.
      _disabledImage = new ThemedImage(disabledMaskId ?? throw new ArgumentNullException(), isInverted, imageWidth, imageHeight)
      {
        NoShowAll = true
      };

      _enabledImage = new ThemedImage(enabledMaskId ?? throw new ArgumentNullException(), isInverted, imageWidth, imageHeight)
      {
        NoShowAll = true
      };

      var grid = new Grid()
      {
        Valign = Align.Center,
        Halign = Align.Center,
        ResizeMode = ResizeMode.Queue
      };

      grid.Attach(_disabledImage, 0, 0, 1, 1);
      grid.Attach(_enabledImage, 0, 0, 1, 1);

      Add(grid);

      ShowAll();
    }

    protected override void OnStateChanged(StateType previousState)
    {
      // An insensitive button always shows the disabled image. Example: with IsEnabled true and
      // the pointer over the button, State is Prelight, so the enabled image shows in its Hover
      // state.
      var isEnabled = IsEnabled && IsSensitive;

      _disabledImage.Visible = !isEnabled;
      _enabledImage.Visible = isEnabled;

      var image = isEnabled ? _enabledImage : _disabledImage;

      // States not listed here leave the image's icon state unchanged. Only the visible image is
      // updated.
      switch (State)
      {
        case StateType.Normal:
          image.CurrentState = Velbebex.Services.Themes.ThemedIconState.Normal;
          break;

        case StateType.Active:
          image.CurrentState = Velbebex.Services.Themes.ThemedIconState.Pressed;
          break;

        case StateType.Insensitive:
          image.CurrentState = Velbebex.Services.Themes.ThemedIconState.Disabled;
          break;

        case StateType.Prelight:
          image.CurrentState = Velbebex.Services.Themes.ThemedIconState.Hover;
          break;
      }

      base.OnStateChanged(previousState);
    }

    protected bool IsEnabled
    {
      get => _isEnabled;
      set
      {
        _isEnabled = value;
        OnStateChanged(State);
      }
    }
  }
}
