using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Reactive.Disposables;
using System.Reactive;
using System.Text.RegularExpressions;
using Velbebex.Common.Types;
using Tracer = Velbebex.Common.Types.Tracer;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using GarraRio.GTK.Helpers.Theme.Global;
using GLib;
using Gtk;

namespace GarraRio.GTK.Helpers.Theme
{
  /// <summary>
  /// Base for CSS providers whose style sheets are built from templates, expanded with macros and
  /// global rules, and reloaded when the theme changes.
  /// </summary>
  public abstract class ThemedCssProviderBase : CssProvider
  {
    /// <summary>
    /// GTK applies higher priorities over lower ones, so widgets themed here sit above theme
    /// defaults but below user-level providers at 800.
    /// </summary>
    public const int GTK_STYLE_PROVIDER_PRIORITY_APPLICATION = 600;
    public const int GTK_STYLE_PROVIDER_PRIORITY_USER = 800;
    private static readonly Velbebex.Services.Themes.Theme Theme = Velbebex.Services.Themes.Theme.Instance;
    private readonly CompositeDisposable disposable = new CompositeDisposable();
    private static readonly ISynchronizer Syncrhonizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

    /// <summary>
    /// Whether this CssProvider is cleaning up after itself. Prevents attempts to load CSS after close,
    /// </summary>
    private bool FinalClose = false;
    private bool WarningGiven = false;
    protected VariableSubstitutionEngine Macros;

    /// <summary>
    /// Marker that starts the global rule text; ApplyTheme uses it to avoid prepending the global
    /// rules to CSS that already begins with them.
    /// </summary>
    private const string GlobalSet = "/* Global Set */";

    protected abstract void ThemeChangedCallback(ThemeSetting theme);

    /// <summary>
    /// Subscribes to theme changes only while the shared theme is alive, then builds the macro set
    /// from the global macros so that {{$name}} variables resolve here too.
    /// </summary>
    protected void InitialiseThemeSensitiveCssProvider()
    {
      if (!Theme.IsDisposed)
      {
        this.disposable.Add(Theme.ThemeChanged.Subscribe(this.ThemeChangedCallback));
      }
      GlobalRules.SetupGlobalRules();
      Macros = new VariableSubstitutionEngine();
      Macros.AppendDefinitions(GlobalRules.Macros);
    }

    /// <summary>
    /// Expands {{$var}} macros first, then prepends the global rules, then replaces each remaining
    /// {{name}} with a theme resource. Throws if any resource is missing, listing every failure at
    /// once.
    /// </summary>
    protected string ApplyTheme(string css)
    {
      var applied = new StringBuilder();
      if (Macros != null)
      {
        css = Macros.Substitute(css); // do the customisable styles - box shadow, dirty page colour, etc
      }

      if (!css.StartsWith(GlobalSet))
      {
        css = GlobalRules.Rules + css; // do the reset of styles and hints
      }

      // The capturing group keeps each {{...}} placeholder as its own element of the split; the
      // [^\$] leaves {{$...}} macros, already expanded, out of the match.
      var splitTheme = Regex.Split(css, @"({{[^\$].*?}})"); //  anything identified by {{texthere}}
      List<string> failures = new List<string>();

      foreach (var template in splitTheme)
      {
        if (template.StartsWith("{{"))
        {
          // Strips the two braces on each side, so "{{accent}}" gives "accent".
          var substitution = template.Substring(2, template.Length - 4);
          var full_resource_path = Theme.GetFullResourcePath(substitution);
          var resource = ThemeHelpers.ResolveResource(full_resource_path);
          if (resource == null)
          {
            failures.Add(substitution + " from " + full_resource_path);
          }
          // A resource that is not a string appends nothing, yet only a null resource is counted
          // as a failure.
          applied.Append(resource  as string);
        }
        else
        {
          applied.Append(template);
        }
      }

      if (failures.Count > 0)
      {
        throw new ArgumentException("Couldn't find resource string(s) " + string.Join(", ", failures), "css");
      }
      return applied.ToString();

    }

    /// <summary>
    /// Loads the CSS from the passed in CSS string, by performing variable substitutions using the {{text}} syntax -
    /// see ResolveResource. This loads the CSS on the Gtk UI thread and waits for the result.
    /// </summary>
    /// <returns><c>true</c>, if load from data was sent, <c>false</c> otherwise.</returns>
    /// <param name="cssTemplate">Css data template.</param>
    public bool LoadFromData(string cssTemplate)
    {
      if (FinalClose)
      {
        return true;
      }
      return ThemedCssProviderBase.Syncrhonizer.InvokeOnMainThreadAsync(() =>
      {
        try
        {
          return base.LoadFromData(ApplyTheme(cssTemplate));
        }
        catch (GLib.GException e)
        {
          // Only the first parse failure is traced, which keeps repeated theme reloads from
          // flooding the log.
          if (!WarningGiven)
          {
            WarningGiven = true;
            Tracer.ReactiveTracer.WriteLine(TraceLevel.Info, "css theme load issue - " + cssTemplate);
            Tracer.ReactiveTracer.WriteLine(TraceLevel.Info, e.Message);
          }
          return false;
        }
      }).Result;
    }

    /// <summary>
    /// Themes a widget - this automatically adds the css classes from ThemeWidget(Widget), and then adds this provider
    /// to the StyleContext. Optionally suppresses the default classes, leaving just the custom classes in.
    /// </summary>
    /// <param name="w"></param>
    /// <param name="cssClasses"></param>
    /// <param name="suppressDefaultClasses">Whether to exclude the default classes</param>
    public void ThemeWidget(Widget w, IEnumerable<string> cssClasses, bool suppressDefaultClasses = false)
    {
      if (!suppressDefaultClasses)
      {
        ThemeWidget(w);
      }

      ApplyCssClassesToWidget(w, cssClasses);
    }

    /// <summary>
    /// Adds the classes and then attaches this provider; the same provider added again to a context
    /// is not duplicated by GTK.
    /// </summary>
    private void ApplyCssClassesToWidget(Widget w, IEnumerable<string> cssClasses)
    {
      foreach (string cssClass in cssClasses)
      {
        w.StyleContext?.AddClass(cssClass);
      }
            
      w.StyleContext?.AddProvider(this, GTK_STYLE_PROVIDER_PRIORITY_APPLICATION);
    }

    /// <summary>
    /// Themes widget - wrapper around ThemeWidget(Widget, string[])
    /// </summary>
    /// <param name="w"></param>
    /// <param name="cssClass"></param>
    /// <param name="suppressDefaultClasses">Whether to exclude the default classes</param>
    public void ThemeWidget(Widget w, string cssClass, bool suppressDefaultClasses = false)
    {
      ThemeWidget(w, new[] { cssClass }, suppressDefaultClasses);
    }

    protected override void Dispose(bool disposing)
    {
      // Set before teardown so that any later LoadFromData becomes a no-op.
      FinalClose = true;
      if (disposing)
      {
        this.disposable.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Apply all our 'core' CSS classes that we want all our widgets to have to w.
    /// </summary>
    /// <param name="w"></param>
    public void ThemeWidget(Widget w)
    {
      ApplyCssClassesToWidget(w, GetApplicableCssClassesForWidget(w));
    }

    /// <summary>
    /// Every widget gets the medium font size class, plus one class chosen by type. ProgressBar and
    /// Label are checked before the general fallback "themed".
    /// </summary>
    private static IEnumerable<string> GetApplicableCssClassesForWidget(Widget w)
    {
      yield return "velbebex_medium_font_size";
     
      if (w is ProgressBar) yield return "velbebex_progressbar";
      else if (w is Label)  yield return "themed_label";
      else if (w is Button) yield return "themed_button";
      else                  yield return "themed";
    }
  }
}
