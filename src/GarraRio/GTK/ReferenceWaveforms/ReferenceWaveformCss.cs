/*
 * Holds the stylesheet for buttons carrying the rw_button class and builds a theme provider for
 * it. The text uses double-brace colour placeholders and $-prefixed variables. CreateThemeSheet
 * defines $disabled so the state selector matches the pseudo-class name of the running GTK
 * version, then passes the sheet and engine to the provider.
 */
using GarraRio.GTK.Helpers.Theme;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace GarraRio.GTK.ReferenceWaveforms;

public class ReferenceWaveformCss
{
  private string _css_
  {
    get
    {
      return @"
.rw_button {
  color: {{ButtonNormalForegroundColor}};
  background-color: {{ButtonNormalBackgroundColor}};
  border-radius: {{$normalCornerRadius}};
  border-width: 1.5px;
  border-style: solid;
  border-color: {{EnabledBorderColor}};
  font-size: {{$mediumFont}};
}

.rw_button * {
  color: {{ButtonNormalForegroundColor}};
  background-color: {{ButtonNormalBackgroundColor}};
  padding: 3px;
}

.rw_button:hover {
  background-color: {{ButtonHoverBackgroundColor}};
  color: {{ButtonHoverForegroundColor}};
  border-color: {{EnabledBorderColor}};
}

.rw_button:hover * {
  color: {{ButtonHoverForegroundColor}};
}

.rw_button:{{$disabled}} {
  background-color: {{ButtonDisabledBackgroundColor}};
  color: {{ButtonDisabledForegroundColor}};
  border-color: {{ButtonDisabledForegroundColor}};
}

.rw_button:{{$disabled}} * {
  color: {{ButtonDisabledForegroundColor}};
}

.rw_button:active {
  background-color: {{ButtonPressedBackgroundColor}};
  color: {{ButtonPressedForegroundColor}};
  border-color: {{EnabledBorderColor}};
}

.rw_button:active * {
  color: {{ButtonPressedForegroundColor}};
}

.rw_button:checked,
.themed_button:checked * {
  background-color: {{ButtonSelectedBackgroundColor}};
  color: {{ButtonSelectedForegroundColor}};
}
";
    }
  }

  /// <summary>
  /// Returns the same name as the selector in the sheet, so widgets given this class pick up the
  /// rules.
  /// </summary>
  public string rw_button { get { return "rw_button"; } }

  internal GarraRioViews.ThemeCssProvider CreateThemeSheet()
  {
    var engine = new VariableSubstitutionEngine();

    // "insensitive" is tied to GTK 3.18, which used that pseudo-class; the mapping without a
    // version yields "disabled" for later GTK.
    engine.Define("disabled", new List<VariableMapping>()
    {
      new VariableMapping(new GtkVersion(3, 18), "insensitive"),
      new VariableMapping(null, "disabled")
    });
    // Each call creates a new engine and a new provider.
    return new GarraRioViews.ThemeCssProvider(_css_, engine);
  }
}
