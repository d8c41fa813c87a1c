/*
 * Grid button that lets subscribers intercept a mouse button release before the default handling
 * runs.
 */
using Gdk;
using Gtk;

namespace GarraRio.GTK.Controls.Themed
{
  public class ThemedCustomClickButton : ThemedGridButton
  {
    public ThemedCustomClickButton(bool isInverted = false,
      Align gridVerticalAlign = Align.Center,
      Align gridHorizontalAlign = Align.Center)
      : base(isInverted, gridVerticalAlign, gridHorizontalAlign)
    {
    }

    public delegate void OnButtonReleaseCustomEventHandler(object sender, CustomEventArgs args);

    public class CustomEventArgs
    {
      public CustomEventArgs(EventButton eventButton)
      {
        // Handled starts false; a subscriber sets it to skip the default release handling.
        Handled = false;
        Event = eventButton;
      }
      public bool Handled { get; set; }
      public EventButton Event { get; }
    }

    public event OnButtonReleaseCustomEventHandler OnButtonReleaseCustomEvent;

    protected override bool OnButtonReleaseEvent(EventButton evnt)
    {
      if (null == OnButtonReleaseCustomEvent)
      {
        return base.OnButtonReleaseEvent(evnt);
      }

      var eventArgs = new CustomEventArgs(evnt);
      OnButtonReleaseCustomEvent(this, eventArgs);

      // The || short-circuits: if Handled is true after the subscribers run, base handling is
      // skipped and true is returned. Otherwise the base result is returned.
      return (eventArgs.Handled || base.OnButtonReleaseEvent(evnt));
    }
  }
}
