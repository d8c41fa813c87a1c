/*
 * Builds one CSS provider whose stylesheet styles widgets carrying the themed, themed_label and
 * themed_button classes, using colour placeholders. The constructor registers version-dependent
 * variables on a substitution engine, prepares the theme-sensitive base provider, hands the
 * engine's definitions to Macros and loads the stylesheet. Every later theme change reloads the
 * same stylesheet. ThemeWidgetTree walks a widget tree and applies ThemeWidget to each node.
 */
namespace GarraRio.GTK.Helpers.Theme
{
    using System.Collections.Generic;
    using Gdk;
    using Gtk;
    using Velbebex.Services.Themes;

    /// <summary>
    /// This class manages CssProvider for a set of widgets that synchronise with system theme
    /// </summary>
    public class ThemedCssProvider : ThemedCssProviderBase
    {
        /// <summary>
        /// Slider styling written against the .slider style class; the engine's "test" variable
        /// pairs it with GTK 3.18.
        /// </summary>
        private const string SliderTheme = @"
.themed .slider,
.themed .slider:hover {
  background-image: none;
  background-color: {{ScrollerThumbNormalColor}};
  color: rgba(0,0,0,0)
}

.themed .slider.vertical,
.themed .slider.vertical:hover {
  margin-left: 3px;
  border-left: 5px solid transparent;
}

.themed .slider.horizontal,
.themed .slider.horizontal:hover {
  margin-top: 3px;
  border-top: 5px solid transparent;
}

.themed .slider:active {
  background-image: none;
  background-color: {{SliderBackgroundColor}};
  color: {{SliderThumbPressedColor}};
}
";

        private const string ScrollerTheme = @"
@define-color ts_troughBackgroundColor {{ScrollerTrackNormalColor}};
@define-color ts_sliderNormalColor {{ScrollerThumbNormalColor}};
@define-color ts_sliderHoverColor {{ScrollerThumbHoverColor}};
@define-color ts_sliderPressedColor {{ScrollerThumbPressedColor}};

scrollbar slider {
  border: 0px;
  min-height: 8px;
  min-width: 8px;
}

scrollbar trough {
  background-color: @ts_troughBackgroundColor;
  opacity: 1.0;
}

scrollbar.vertical trough{
  margin-left: 3px;
}

scrollbar.horizontal trough{
  margin-top: 3px;
}

scrollbar slider,
scrollbar .slider {
  background-color: @ts_sliderNormalColor;
}

scrollbar slider:hover,
scrollbar .slider:hover {
  background-color: @ts_sliderPressedColor;
}
";

        /// <summary>
        /// Main stylesheet. Names in double braces are theme colour placeholders; the $-prefixed
        /// names, such as {{$disabled}}, are engine variables resolved through the version-keyed
        /// mappings defined in the constructor.
        /// </summary>
        private static readonly string Theme = @"

.themed {
  color: {{MainWindowForegroundColor}};
  background-color: {{MainWindowBackgroundColor}};
}

.themed_label {
  color: {{MainWindowForegroundColor}};
}

.themed_label:{{$disabled}} {
  color: {{TextDisabledForegroundColor}};
}

.themed_button {
  color: {{ButtonNormalForegroundColor}};
  background-color: transparent;
  border-radius: {{$normalCornerRadius}};
  border-width: 1.5px;
  border-style: solid;
  border-color: {{EnabledBorderColor}};
}

.themed_button * {
  color: {{ButtonNormalForegroundColor}};
  background-color: transparent;
  padding: 3px;
}

.themed_button:hover {
  background-color: {{ButtonHoverBackgroundColor}};
  color: {{ButtonHoverForegroundColor}};
  border-color: {{EnabledBorderColor}};
}

.themed_button:hover * {
  color: {{ButtonHoverForegroundColor}};
}

.themed_button:{{$disabled}} {
  background-color: {{ButtonDisabledBackgroundColor}};
  color: {{ButtonDisabledForegroundColor}};
  border-color: {{ButtonDisabledForegroundColor}};
}

.themed_button:{{$disabled}} * {
  color: {{ButtonDisabledForegroundColor}};
}

.themed_button:active {
  background-color: {{ButtonPressedBackgroundColor}};
  color: {{ButtonPressedForegroundColor}};
  border-color: {{EnabledBorderColor}};
}

.themed_button:active * {
  color: {{ButtonPressedForegroundColor}};
}

.themed_button:checked,
.themed_button:checked * {
  background-color: {{ButtonSelectedBackgroundColor}};
  color: {{ButtonSelectedForegroundColor}};
  border-color: {{EnabledBorderColor}};
}
";
        /// <summary>
        /// ctor WILL call LoadFromData
        /// </summary>
        public ThemedCssProvider()
        {
            var engine = new VariableSubstitutionEngine();

            // GTK 3.18 is paired with the older insensitive state name, and the mapping with no
            // version carries disabled.
            engine.Define("disabled", 
                new List<VariableMapping>()
                {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled"),
                });

            engine.Define("test", 
                new List<VariableMapping>()
                {
                    new VariableMapping(new GtkVersion(3, 18), SliderTheme),
                    new VariableMapping(null, ScrollerTheme),
                });

            // Prepares the theme-sensitive base state before the engine definitions are appended
            // and the stylesheet is loaded.
            InitialiseThemeSensitiveCssProvider();
            Macros.AppendDefinitions(engine);
            LoadFromData(Theme);
        }

        /// <summary>
        /// Reloads the unchanged Theme string on each theme setting change; no resolved CSS is
        /// cached here.
        /// </summary>
        protected override void ThemeChangedCallback(ThemeSetting setting)
        {
            LoadFromData(Theme);
        }

        [System.Obsolete("ThemeWidgetTree is deprecated, please use ThemeWidget instead.")]
        public void ThemeWidgetTree(Gtk.Widget w)
        {
            // A ComboBox and everything beneath it are left untouched, because the return comes
            // before the recursion.
            if (w is Gtk.ComboBox)
                return;

            ThemeWidget(w);

            if (w is Gtk.Container container)
            {
                // AllChildren is used rather than Children, so internal children are themed as
                // well; the walk is depth-first.
                foreach (Gtk.Widget child in container.AllChildren)
                    ThemeWidgetTree(child);
            }
        }
    }
}
