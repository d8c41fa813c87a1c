/*
 * Registers three margin macros, normalMargin, largeMargin and extraLargeMargin, as 5px, 10px and
 * 15px on every GTK version.
 */
using System.Collections.Generic;

namespace GarraRioViews
{
  internal sealed class MarginVariables
  {
    public static void DefineMarginVariables(GarraRio.GTK.Helpers.Theme.VariableSubstitutionEngine macros)
    {
      // There are currently no cases for different margins per-version, hence the null lastValidVersion      

      DefineMargin(macros, "normalMargin", 5);
      DefineMargin(macros, "largeMargin", 10);
      DefineMargin(macros, "extraLargeMargin", 15);
    }

    /// <summary>
    /// Wraps the pixel count in a single null-version mapping, e.g. 10 becomes "10px". Define
    /// overwrites any earlier value of the same name.
    /// </summary>
    private static void DefineMargin(GarraRio.GTK.Helpers.Theme.VariableSubstitutionEngine engine, string name, int pixels)
    {
      engine.Define(name, new List<GarraRio.GTK.Helpers.Theme.VariableMapping> { new GarraRio.GTK.Helpers.Theme.VariableMapping(null, $"{pixels}px") });
    }
  }
}
