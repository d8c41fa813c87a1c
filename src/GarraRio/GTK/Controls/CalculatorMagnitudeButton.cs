/*
 * Calculator button whose selected state switches between two CSS classes. The constructor styles
 * it once through a ThemeCssProvider built from the CSS template, and that provider is kept in a
 * CompositeDisposable until the button is disposed. UpdateButtonSelectedStylePerFlag removes one
 * of calc_checked or calc_active and adds the other, so those two classes do not appear together.
 */
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using GarraRioViews;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// A calculator button styled to match the theme.
    /// Its selected state is shown with the "calc_checked" style class,
    /// otherwise with "calc_active".
    /// </summary>
    public class CalculatorMagnitudeButton : SelectedButton
    {
        private readonly CompositeDisposable _disposables = new ();


        public CalculatorMagnitudeButton(string stockId) : base(stockId)
        {
            StyleTheming();
        }

        /// <summary>
        /// Overridden with no body, so this class adds no work when the selected property changes;
        /// the styling is handled in UpdateButtonSelectedStylePerFlag.
        /// </summary>
        protected override void IsSelectedPropertyChange()
        {
        }

        protected override void UpdateButtonSelectedStylePerFlag(bool isSelected)
        {
            if (isSelected)
            {
                if (StyleContext.HasClass("calc_active"))
                    StyleContext.RemoveClass("calc_active");
                StyleContext.AddClass("calc_checked");
            }
            else
            {
                if (StyleContext.HasClass("calc_checked"))
                    StyleContext.RemoveClass("calc_checked");
                StyleContext.AddClass("calc_active");
            }
        }

        private void StyleTheming()
        {
            // The starting class depends on Selected at construction time, next to the base class
            // fc_calcbutton.
            var cssClasses = new[] { "fc_calcbutton", Selected ? "calc_checked" : "calc_active" };
            var substitutionEngine = new VariableSubstitutionEngine();
            var themeEngine = new ThemeCssProvider(Css, substitutionEngine);
            themeEngine.ThemeWidget(this, cssClasses, false);
            // Holding the provider here ties its lifetime to the button's Dispose.
            _disposables.Add(themeEngine);
        }

        /// <summary>
        /// The hover rules carry a class plus a pseudo-class, so they outrank the single-class
        /// calc_active and calc_checked rules. Hover and pressed colours therefore show over both
        /// the normal and the selected colours.
        /// </summary>
        private string Css => """

            .fc_calcbutton,
            .fc_calcbutton * {
              border-radius: {{$normalCornerRadius}};
              box-shadow: none;
              text-shadow: none;
              border: none;
              border-image: none;
              background-image: none;
              font-size: {{$calculatorFont}};
            }

            .fc_calcbutton:hover,
            .fc_calcbutton:hover * {
              background-color: {{CalculatorButtonHoverBackgroundColor}};
              color: {{CalculatorButtonHoverForegroundColor}};
            }

            .fc_calcbutton:hover:active,
            .fc_calcbutton:hover:active * {
              background-color: {{CalculatorButtonPressedBackgroundColor}};
              color: {{CalculatorButtonPressedForegroundColor}};
            }

            .calc_active {
              background-color: {{CalculatorButtonNormalBackgroundColor}};
              color: {{CalculatorButtonNormalForegroundColor}};
            }

            .calc_checked  {
              background-color: {{CalculatorButtonSelectedBackgroundColor}};
              color: {{CalculatorButtonSelectedForegroundColor}};
            }

            """;


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the theme provider before the base button is torn down.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
