/*
 * A selectable button filled with a chosen colour. Each colour, given as a CSS string or a colour
 * value, is parsed and paired with black or white text by its brightness, then written into a
 * themed style for the button. Selection shows only through the button_selected class, whose rule
 * draws a thick double border.
 */
using System.Reactive.Disposables;
using Velbebex.Common.Types.Drawing;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls;
using GarraRioViews;

namespace GarraRio.GTK.Controls;

public class SelectedColorButton : SelectedButton
{
    private readonly CompositeDisposable Disposable = new();
    private Color _color;

    public SelectedColorButton(string cssColor) : base(null)
    {
        Margin = 1;
        Init(cssColor);
    }

    /// <summary>
    /// Converts the colour to a CSS string, so both constructors and both SetColor overloads run
    /// through the same Init path.
    /// </summary>
    public SelectedColorButton(Color velbebexColor) : this(ColorExtensions.ToCssString(velbebexColor))
    {
    }

    public Color GetColor()
    {
        return _color;
    }

    public void SetColor(string cssColor)
    {
        Init(cssColor);
    }

    public void SetColor(Color velbebexColor)
    {
        Init(ColorExtensions.ToCssString(velbebexColor));
    }

    /// <summary>
    /// This override has no body, so this class adds no work when the selection property changes.
    /// The selected look comes only from UpdateButtonSelectedStylePerFlag.
    /// </summary>
    protected override void IsSelectedPropertyChange()
    {
    }

    protected override void UpdateButtonSelectedStylePerFlag(bool isSelected)
    {
        // The class is removed first and added back only when selected, so it is present at most
        // once and absent after deselection.
        if (StyleContext.HasClass("button_selected"))
        {
            StyleContext.RemoveClass("button_selected");
        }

        if (isSelected)
        {
            StyleContext.AddClass("button_selected");
        }
    }

    private void Init(string color)
    {
        string[] pixelPerfectStyles = ["button_normal"];

        _color = Color.FromCss(color);

        // heuristically determine whether to use white or black text on the color button
        var brightness = _color.GetBrightness();
        var foreColor = "black";
        // A brightness of 0.3 picks white text; any brightness of 0.5 or more keeps black.
        if (brightness < 0.5)
        {
            foreColor = "white";
        }

        var themedStyle = new ThemeCssProvider(
            CssStyle.Replace("{{BackgroundColor}}", color).Replace("{{ForegroundColor}}", foreColor), null);
        // Each Init call creates and registers a new provider, and all of them are disposed
        // together when the button is disposed.
        Disposable.Add(themedStyle);
        themedStyle.ThemeWidget(this, pixelPerfectStyles);
    }

    private string CssStyle => @"
.button_normal {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  border-color: {{ButtonNormalBorderColor}};
  background-color: {{BackgroundColor}};
  color: {{ForegroundColor}};
  font-size: {{$mediumFont}};
}

.button_selected {
  border-width: 4px;  
  border-style: double;
  border-color: {{ButtonHoverBackgroundColor}};
}

";

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Disposable.Dispose();
        }

        base.Dispose(disposing);
    }
}
