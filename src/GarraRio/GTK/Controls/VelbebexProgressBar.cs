/*
 * Progress bar that themes itself through its own CSS provider, built once in the constructor. The
 * base stylesheet defines three named colours and then pulls in the picoprogressbar macro, whose
 * body is one of two rule sets chosen by GTK version. The provider is disposed along with the bar.
 */
using System.Collections.Generic;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Controls
{
    public class VelbebexProgressBar : Gtk.ProgressBar
    {
        #region Fields

        private readonly CompositeDisposable Disposable = new CompositeDisposable();

        private const string progressbarCSS =
        @"
@define-color ppb_fill {{RunningFrameColor}};
@define-color ppb_background {{MainWindowBackgroundColor}};
@define-color ppb_border {{ButtonDisabledForegroundColor}};

{{$picoprogressbar}}
";

        /// <summary>
        /// Uses pre-3.20 GTK selectors, where the trough is a style class on the bar itself
        /// (.velbebex_progressbar.trough) and the bar's own background is the fill.
        /// </summary>
        private const string progressbar_GTK_L_CSS =
        @"
.velbebex_progressbar {
  border-radius: {{$largeCornerRadius}};
	border-style: solid;
	border-width: 1px;
	border-color: @ppb_border;
  background-color: @ppb_fill;
  -GtkProgressBar-min-horizontal-bar-width: 8px;
  -GtkRange-slider-width: 8px;
}

.velbebex_progressbar.trough {
  border-radius: {{$largeCornerRadius}};
	border-style: solid;
	border-width: 1px;
	border-color: @ppb_border;
  background-color: @ppb_background;
}";

        /// <summary>
        /// Uses GTK 3.20 CSS node names, where trough and progress are child nodes matched with
        /// &gt;.
        /// </summary>
        private const string progressbar_GTK_H_CSS =
        @"
.velbebex_progressbar {
  -GtkProgressBar-min-horizontal-bar-width: 8px; 
}

.velbebex_progressbar > trough {
  border-radius: {{$largeCornerRadius}};
	border-style: solid;
	border-width: 1px;
	border-color: @ppb_border;
  background-color: @ppb_background;
}

.velbebex_progressbar > trough > progress {
  border-radius: {{$largeCornerRadius}};
	border-style: solid;
	border-width: 1px;
	border-color: @ppb_border;
  background-color: @ppb_fill;
}";

        #endregion Fields

        #region Constructors & Destructors

        public VelbebexProgressBar()
        {
            Initialise();
        }
        #endregion Constructors & Destructors

        #region Initialisation

        private void Initialise()
        {
            // Each bar gets a fresh engine, unlike the shared static one in MoreToolsStyledBox.
            // The 3.18-keyed mapping carries the class-based rules and the null-keyed one the
            // node-based rules.
            var macroEngine = new VariableSubstitutionEngine();
            macroEngine.Define("picoprogressbar",
                new List<VariableMapping>
                {
                    new VariableMapping(new GtkVersion(3, 18), progressbar_GTK_L_CSS),
                    new VariableMapping(null, progressbar_GTK_H_CSS)
                }
            );

            var themer = new ThemeCssProvider(progressbarCSS, macroEngine);
            themer.ThemeWidget(this, new[] { "velbebex_progressbar" });
            Disposable.Add(themer);
        }

        #endregion Initialisation

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disposable.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion Dispose
    }
}
