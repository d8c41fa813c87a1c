/*
 * Builds one shared CSS reset sheet on the first call and keeps the macro engine that filled it.
 * SetupGlobalRules first appends raw text that still holds {{$name}} placeholders, then defines
 * the macros, then substitutes them. ThemedCssProviderBase calls it, copies Macros into its own
 * engine and prepends Rules to its CSS. Rules and Macros stay null until the first call.
 */
using System.Collections.Generic;
using System.Text;
using GarraRioViews;

namespace GarraRio.GTK.Helpers.Theme.Global
{
  public static class GlobalRules
  {
    public static string Rules { get; private set; }
    public static VariableSubstitutionEngine Macros { get; private set; }

    private const string GlobalSet = "/* Global Set */";
    /// <summary>
    /// Each entry becomes its own universal rule, e.g. "margin: 0px;" yields " * { margin: 0px; }".
    /// The first three are macros that expand to GTK style properties on older versions and to
    /// nothing on newer ones, which leaves an empty rule.
    /// </summary>
    private static readonly string[] overrideSetDefaults =
    {
      "{{$engine}}",
      "{{$gtkbutton}}",
      "{{$gtkwidget}}",

      "border: none;",
      "border-image: none;",
      "margin: 0px;",
      "padding: 0px;",
      "outline: none;",
      "transition: none;",
      "box-shadow: none;",
      "text-shadow: none;",
      "background-image: none;",
      "background-color: unset;",
      "border-radius: {{$noneCornerRadius}};",
      "font-family: Roboto Regular;"
    };

    private static readonly string[] setFallBacks =
    {
      "min-width: 0px",
      "min-height: 0px"
    };

    private static readonly Dictionary<string, string> setSelectorDefaults = new Dictionary<string, string>
    {
      { "*:hover", $"background-image: none;"},
      { "*:active", $"background-image: none; background-color: transparent;"},
    };

    private const string GtkCsdRules = @".csd decoration {
  box-shadow: 0 3px 9px 1px rgba(0, 0, 0, 0.35),
              0 0 0 1px rgba(0, 0, 0, 0.18);  
  margin: 10px;
  border-top-left-radius: 12px;
  border-top-right-radius: 12px;
  border-bottom-right-radius: 0;
  border-bottom-left-radius: 0;
}
";

    private const string GtkCsdBackdrop = @".csd decoration:backdrop {
  box-shadow: 0 3px 9px 1px rgba(0, 0, 0, 0),
              0 2px 6px 2px rgba(0, 0, 0, 0.2),
              0 0 0 1px rgba(0, 0, 0, 0.18); 
}
";

    private static StringBuilder rules;

    public static void SetupGlobalRules()
    {
      // Rules doubles as the done-flag, so later calls keep the first result.
      if (Rules != null)
      {
        return;
      }

      // The leading comment marks the sheet, and ThemedCssProviderBase.ApplyTheme does not prepend
      // Rules to CSS that already starts with it.
      rules = new StringBuilder(GlobalSet);

      foreach (var setRule in overrideSetDefaults)
      {
        rules.Append(" * { " + setRule + " }\n");
      }

      foreach (var set in setSelectorDefaults)
      {
        rules.Append(set.Key + " { " + set.Value + " }\n");
      }

      if (new GtkVersion(3, 20) <= GtkVersion.GetCurrentGtkVersion())
      {
        foreach (var setRule in setFallBacks)
        {
          rules.Append(" * { " + setRule + " }\n");
        }
      }

      ApplyFontSizeCssRules();
      rules.Append(GtkCsdRules);
      rules.Append(GtkCsdBackdrop);

      Rules = rules.ToString();
      Macros = new VariableSubstitutionEngine();
      Macros.Define("engine", new List<VariableMapping>
      {
        new VariableMapping(new GtkVersion(3, 12), "engine: none"),
        new VariableMapping(null, "")
      });

      SetupGlobalCssMacros(Macros);
      // Substitute throws ArgumentException naming each undefined placeholder, so every {{$name}}
      // appended above must be defined by "engine" or SetupGlobalCssMacros.
      Rules = Macros.Substitute(Rules);

    }

    private static void ApplyFontSizeCssRules()
    {

      rules.Append(FontSizeVariables.FontSizeRules);
    }

    private static void SetupGlobalCssMacros(VariableSubstitutionEngine macros)
    {
      FontSizeVariables.DefineFontSizeVariables(macros);
      ButtonVariables.DefineButtonVariables(macros);
      GtkWidget.Define(macros);
      CornerRadiiCssVariables.Define(macros);
      MarginVariables.DefineMarginVariables(macros);
    }
  }
}
