/*
 * Defines the gtkbutton macro for the global reset rules: up to GTK 3.18 inclusive it expands to
 * style properties zeroing button displacement, borders and spacing, and later to an empty string.
 */
using System.Collections.Generic;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews
{
  internal static class ButtonVariables
  {
    public const string GtkButtonDefinitions = @"
-GtkButton-child-displacement-x: 0px;
-GtkButton-child-displacement-y: 0px;
-GtkButton-default-border: 0px;
-GtkButton-image-spacing: 0px;
-GtkButton-inner-border: 0px;
-GtkButton-interior-focus: false;";

    public static void DefineButtonVariables(VariableSubstitutionEngine macros)
    {
      macros.Define("gtkbutton", new List<VariableMapping>
      {
        new VariableMapping(new GtkVersion(3, 18), GtkButtonDefinitions),
        new VariableMapping(null, ""),
      });
    }
  }
}
