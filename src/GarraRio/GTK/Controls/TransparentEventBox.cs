using Gdk;
using Gtk;

namespace GarraRio.GTK.Controls
{
  /// <summary>
  /// Provides an event box with mouse capture enabled by default.
  /// </summary>
  public class TransparentEventBox : EventBox
  {

    /// <summary>
    /// Initializes a new instance of the <see cref="TransparentEventBox"/> class.
    /// </summary>
    public TransparentEventBox()
    {
      // Asks for every event type so the box can act as a catch-all input area over its children.
      AddEvents((int)EventMask.AllEventsMask);
      using (CssProvider prov = new CssProvider())
      {
        // If the CSS fails to parse, the box keeps the default theme background instead of
        // throwing.
        if (prov.LoadFromData(INVALID_STYLE))
        {
          // The style context keeps its own reference to the provider, so disposing the local
          // wrapper does not remove the rule.
          base.StyleContext.AddProvider(prov, 600);
        }
      }
    }

    private const string INVALID_STYLE = @"
* {
  background: none;
}
";
  }
}
