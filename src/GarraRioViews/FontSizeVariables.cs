/*
 * Computes the application's font sizes, keeps them in static properties and registers each one as
 * a macro for the classes in FontSizeRules. Sizes come from the Fonts constants minus one and are
 * converted with PixelsToPoints when GTK is older than 3.20. Each gets "px" up to 3.19 or "pt"
 * from 3.20. DefineFontSizeVariables must run before GlobalRules substitutes these rules.
 */
using System.Collections.Generic;
using Velbebex.Common.Types.Platform;
using Velbebex.Services.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews
{  
  internal static class FontSizeVariables
  {
    /// <summary>
    /// Every {{$name}} here must be defined by DefineFontSizeVariables, because Substitute throws
    /// on any undefined placeholder.
    /// </summary>
    public const string FontSizeRules = @"
#VelbebexLargeFontSize,
.velbebex_large_font_size {
  font-size: {{$largeFont}};
}

#VelbebexMediumFontSize,
.velbebex_medium_font_size {
  font-size: {{$mediumFont}};
}

#VelbebexSmallFontSize,
.velbebex_small_font_size {
  font-size: {{$smallFont}};
}

#VelbebexExtraSmallFontSize,
.velbebex_extra_small_font_size {
  font-size: {{$xsmallFont}};
}

#VelbebexCalculatorFontSize,
.velbebex_calculator_font_size {
  font-size: {{$calculatorFont}};
}

#VelbebexMeasurementFontSize,
.velbebex_measurement_font_size {
  font-size: {{$measurementLargeFont}};
}

#VelbebexMeasurmentLargeMinSize,
.velbebex_measurement_large_min_size_font_size {
  font-size: {{$measurementLargeMinSizeFont}}
}

#VelbebexAutoCompleteListBoxFontSize,
.velbebex_auto_complete_list_box_font_size {
  font-size: {{$autoCompleteListBoxFont}}
}

.velbebex_bold_text {
  font-weight: bold;
}
";
    
    /// <summary>
    /// These stay 0 until DefineFontSizeVariables runs, and until then FixedTextMaxFontSize and
    /// DefaultFontSize fall back to Fonts.Medium - 1.
    /// </summary>
    public static double LargeFontSize { get; private set; }
    public static double MediumFontSize { get; private set; }
    public static double SmallFontSize { get; private set; }
    public static double ExtraSmallFontSize { get; private set; }
    public static double CalculatorFontSize { get; private set; }
    public static double MeasurementLargeFontSize { get; private set; }
    public static double MeasurementLargeMinSizeFontSize { get; private set; }
    public static double AutoCompleteListBoxFontSize { get; private set; }

    /// <summary>The size of fixed-size text such as the settings titles: the medium size.</summary>
    public static double FixedTextMaxFontSize => MediumFontSize > 0 ? MediumFontSize : Fonts.Medium - 1;

    /// <summary>The size of text that sets no size of its own: the medium size.</summary>
    public static double DefaultFontSize => MediumFontSize > 0 ? MediumFontSize : Fonts.Medium - 1;

    public static void DefineFontSizeVariables(VariableSubstitutionEngine engine)
    {      
      // Both checks are case-insensitive substring matches and only affect the extra-small size.
      bool isOpenSUSE = HostOS.GetLinuxDistroString().ToLower().Contains("opensuse");
      bool isWindows = HostOS.GetOSVersionString().ToLower().Contains("windows");
      
      var sinceVersion = new GtkVersion(3, 20);

      // True for GTK before 3.20, matching the versions for which DefineFontSize writes "px".
      bool use_pixels = GtkVersion.GetCurrentGtkVersion() < sinceVersion;
 
      AutoCompleteListBoxFontSize = GetTransformedFontSize(Fonts.AutoCompleteListBox, use_pixels);     
      DefineFontSize("autoCompleteListBoxFont", AutoCompleteListBoxFontSize);     
     
      LargeFontSize = GetTransformedFontSize(Fonts.Large, use_pixels);     
      DefineFontSize("largeFont", LargeFontSize);     
      
      MediumFontSize = GetTransformedFontSize(Fonts.Medium, use_pixels);    
      DefineFontSize("mediumFont", MediumFontSize);     
      
      SmallFontSize = GetTransformedFontSize(Fonts.Small, use_pixels);     
      DefineFontSize("smallFont", SmallFontSize);  
      
      // Extra small skips GetTransformedFontSize. For example, an ExtraSmall of 10 stays 10 on
      // openSUSE or Windows and becomes 9 elsewhere. It is then converted only when use_pixels is
      // true.
      double backupExtrasmallsize = Fonts.ExtraSmall + ((isOpenSUSE ||  isWindows) ? 0 : -1);
      ExtraSmallFontSize = use_pixels ? FontSizeHelpers.PixelsToPoints(backupExtrasmallsize) : backupExtrasmallsize;     
      DefineFontSize("xsmallFont", ExtraSmallFontSize);     

      CalculatorFontSize = GetTransformedFontSize(Fonts.Calculator, use_pixels);   
      DefineFontSize("calculatorFont", CalculatorFontSize);

      MeasurementLargeFontSize = GetTransformedFontSize(Fonts.MeasurementsLarge, use_pixels);     
      DefineFontSize("measurementLargeFont", MeasurementLargeFontSize); 
       
      MeasurementLargeMinSizeFontSize = GetTransformedFontSize(Fonts.MeasurementsLargeMinSize, use_pixels);      
      DefineFontSize("measurementLargeMinSizeFont", MeasurementLargeMinSizeFontSize);

      // Define picks the first mapping whose last valid version is not below the active one. On
      // GTK 3.18 a size of 13 becomes "13px"; on 3.22 the 3.19 entry is skipped and it becomes
      // "13pt".
      void DefineFontSize(string name, double size)
      {
        // The first argument is the last valid version: up to 3.19 the unit is "px", as
        // use_pixels says, and from 3.20 on "pt".
        engine.Define(name, new List<VariableMapping> {
            new VariableMapping(new GtkVersion(3, 19), size + "px"), 
            new VariableMapping(null, size + "pt")});
      }
    }

    /// <summary>
    /// Subtracts one before any conversion: 14 gives 13 on GTK 3.20 and later, or
    /// PixelsToPoints(13) on older versions.
    /// </summary>
    private static double GetTransformedFontSize(double size, bool use_pixels)
    {
      var adjusted = size - 1;
      var rv = use_pixels ? FontSizeHelpers.PixelsToPoints(adjusted) : adjusted;
      return rv;

    }
  }
}
