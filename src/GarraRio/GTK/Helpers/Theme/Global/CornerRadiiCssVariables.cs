/*
 * Registers five corner-radius macros, each with one null-version mapping, so each applies on
 * every GTK version. Each value is a NumericConstants number followed by "px", and templates refer
 * to it as {{$name}}.
 */
using System.Collections.Generic;
using GarraRioViews;

namespace GarraRio.GTK.Helpers.Theme.Global
{
  public class CornerRadiiCssVariables
  {
    public static void Define(VariableSubstitutionEngine macros)
    {
      // There are currently no cases for different corner radii per-version, hence the null lastValidVersion      
      macros.Define("fullCornerRadius", new List<VariableMapping> { new VariableMapping(null, NumericConstants.MaxBinsNumber + "px") });
      macros.Define("largeCornerRadius", new List<VariableMapping> { new VariableMapping(null, NumericConstants.EngineeringPrecision + "px") });
      macros.Define("normalCornerRadius", new List<VariableMapping> { new VariableMapping(null, NumericConstants.SmallPrecision + "px") });
      macros.Define("smallCornerRadius", new List<VariableMapping> { new VariableMapping(null, NumericConstants.MinimumFraction + "px") });
      // The global reset rules use this macro for border-radius, so it must be defined before
      // GlobalRules substitutes them.
      macros.Define("noneCornerRadius", new List<VariableMapping> { new VariableMapping(null, NumericConstants.ZeroValue + "px") });
    }
  }
}
