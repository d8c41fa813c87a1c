/*
 * Holds one stylesheet and one macro engine that every instance and subclass shares, for boxes
 * whose button uses the mti_button and ftb_* classes. The static constructor registers the
 * disabled macro and then publishes the stylesheet. Subclasses read both through CssStyle and
 * Macros and pass them to their own theme provider.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Gtk;
using Gdk;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using GarraRioViews;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Controls
{
    public class MoreToolsStyledBox : HBox
    {

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "The VariableSubstitutionEngine instance is static and should live for the lifetime of this assembly.")]
        public MoreToolsStyledBox()
        {
        }

        /// <summary>
        /// Static, so every subclass instance themes from the same text. It is assigned once, in
        /// the static constructor.
        /// </summary>
        protected static string CssStyle => styleSheet;

        /// <summary>
        /// The engine is shared, so a macro defined on it is visible to all subclasses.
        /// </summary>
        protected static VariableSubstitutionEngine Macros => macroEngine;

        static readonly string styleSheet;

        /// <summary>
        /// The {{$disabled}} part of a selector lets the same rules match GTK's older :insensitive
        /// or newer :disabled state name. The ftb_* classes differ only in which corners get
        /// {{$largeCornerRadius}}: leftmost rounds the left pair, rightmost the right pair, single
        /// all four, and middle none.
        /// </summary>
        static string defaultStyleSheet = @"

.mti_button {
  color: {{MultiStateNormalForegroundColor}};
  background-color: transparent;
  border-width: 0px;
  border-style: solid;
  border-color: transparent;
  box-shadow: none;
}

.mti_button * {
  color: {{MultiStateNormalForegroundColor}};
  background-color: transparent;
}

.mti_button:hover {
  background-color: {{MultiStateHoverBackgroundColor}};
  color: {{MultiStateHoverForegroundColor}};
  border-color: {{MultiStateHoverBackgroundColor}};
}

.mti_button:hover * {
  color: {{MultiStateHoverForegroundColor}};
}

.mti_button:{{$disabled}} {
  background-color: transparent;
  color: {{MultiStateDisabledForegroundColor}};
  border-color: transparent;
  font-weight: normal;
}

.mti_button:{{$disabled}} * {
  color: {{MultiStateDisabledForegroundColor}};
  font-weight: normal;
}

.mti_button:active {
  background-color: {{MultiStatePressedBackgroundColor}};
  color: {{MultiStatePressedForegroundColor}};
  border-color: {{MultiStatePressedBackgroundColor}};
}

.mti_button:active * {
  color: {{MultiStatePressedForegroundColor}};
}

.ftb_rightmost,
.ftb_rightmost * {
  border-top-right-radius: {{$largeCornerRadius}};
  border-bottom-right-radius: {{$largeCornerRadius}};
}

.ftb_leftmost,
.ftb_leftmost * {
  border-top-left-radius: {{$largeCornerRadius}};
  border-bottom-left-radius: {{$largeCornerRadius}};
}

.ftb_middle,
.ftb_middle * {
  border-radius: {{$noneCornerRadius}};
}

.ftb_single,
.ftb_single * {
  border-radius: {{$largeCornerRadius}};
}
";

        static readonly VariableSubstitutionEngine macroEngine = new VariableSubstitutionEngine();

        static MoreToolsStyledBox()
        {
            // Static field initializers run before this body, so macroEngine already exists here.
            // The entry keyed to GtkVersion 3.18 carries :insensitive, the state name GTK used up
            // to 3.18. The null-keyed entry carries :disabled, the name used from GTK 3.20 on.
            Macros.Define("disabled",
                new List<VariableMapping>
                {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled"),
                }
            );

            styleSheet = defaultStyleSheet;
        }
    }
}
