/*
 * Shows a key binding's text as a centered label inside a horizontal box, styled by an inline CSS
 * theme with a rounded border and large text. The label is added first, and then the theme is
 * applied to the box through a ThemeCssProvider.
 */
using Gtk;

using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;

using GarraRioViews;

namespace GarraRio.GTK.Controls
{
  public class KeyBindingPreviewControl : Box
  {
    private readonly string _label;

    /// <summary>
    /// The border and text color come from the button foreground color, and the corner radius from
    /// {{$largeCornerRadius}}.
    /// </summary>
    private const string Theme = "@define-color fg_normal {{ButtonNormalForegroundColor}};\r\n" +
                                 "\r\n" +
                                 "  .key_binding_border {\r\n" +
                                 "    border-radius: {{$largeCornerRadius}};\r\n" +
                                 "    border-width: 3px;\r\n" +
                                 "    border-style: solid;\r\n" +
                                 "    border-color: @fg_normal;   \r\n" +
                                 "    padding: 5px;\r\n" +
                                 "  }\r\n" +
                                 "  .overlay_text {\r\n" +
                                 "    color: @fg_normal;\r\n" +
                                 "    font-size: 25px;\r\n" +
                                 "  }\r\n";
    
    public KeyBindingPreviewControl(string text)
      : base(Orientation.Horizontal, 0)
    {
        _label = text;
        initializeLabel();
        initializeStyling();
    }

    private void initializeLabel()
    {
        Add(new Label
        {
            Halign = Align.Center,
            Valign = Align.Center,
            Text   = _label
        });
    }

    private void initializeStyling()
    {
        // The provider is disposed as soon as this method returns, right after the box gets both
        // classes.
        using var styler = new ThemeCssProvider(Theme, null);
        
        styler.ThemeWidget(this, ["key_binding_border", "overlay_text"]);
    }
  }
}
