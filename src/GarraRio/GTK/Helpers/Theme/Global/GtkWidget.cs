/*
 * Defines the gtkwidget macro, which expands to zeroed focus-line and focus-padding style
 * properties up to GTK 3.18 inclusive and to an empty string on later versions.
 */
using System.Collections.Generic;

namespace GarraRio.GTK.Helpers.Theme.Global
{
  public static class GtkWidget
  {
    public const string GtkWidgetDefinitions = @"
-GtkWidget-focus-line-width: 0px;
-GtkWidget-focus-padding: 0px;";

    public static void Define(VariableSubstitutionEngine macros)
    {
      macros.Define("gtkwidget", new List<VariableMapping>
      {
        new VariableMapping(new GtkVersion(3, 18), GtkWidgetDefinitions),
        new VariableMapping(null, ""),
      });
    }
  }
}
