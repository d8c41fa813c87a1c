/*
 * Builds a zoom-style control: a Grid holding a minus button, a Scale and a plus button, laid out
 * in a row or a column depending on the orientation. The constructor runs InitWidget, InitEvents
 * and ConfigureStyleProvider in that order, because the last two work on the buttons and scale
 * that InitWidget creates. The two commands are bound only to the buttons through
 * RepeatInputHelper, while the Scale is exposed as Slider for callers to use. Every binding, both
 * buttons and the CSS provider go into one CompositeDisposable, which Dispose releases.
 */
namespace GarraRio.GTK.Controls
{
  using System.Reactive.Disposables;
  using System.Windows.Input;
  using Gtk;
  using GarraRio.GTK.Controls.Themed;
  using GarraRio.GTK.Helpers;
  using GarraRio.GTK.Helpers.Theme;
  using GarraRioViews;
  using Widget = Gtk.Widget;

  /// <summary>
  /// Up down slider.
  /// </summary>
  public class UpDownSlider : Grid
  {

    /// <summary>
    /// Fixed at construction; it sets both the scale direction and which grid layout InitWidget
    /// uses.
    /// </summary>
    private readonly Orientation orientation;
    /// <summary>
    /// Either command may be null; each is passed to RepeatInputHelper.CreateBinding as given.
    /// </summary>
    private readonly ICommand decrementCommand;
    private readonly ICommand incrementCommand;
    private ThemedImageButton plusButton;
    private ThemedImageButton minusButton;
    private Scale scale;

    /// <summary>
    /// Owns the two button bindings, both buttons and the theme provider, so one Dispose call
    /// releases them all.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    /// <summary>
    /// Constructors.
    /// </summary>
    /// <param name="orientation">Orientation.</param>
    /// <param name="decrementCommand">The decrement command.</param>
    /// <param name="incrementCommand">The increment command.</param>
    public UpDownSlider(Orientation orientation = Orientation.Horizontal, ICommand decrementCommand = null, ICommand incrementCommand = null)
    {
      // our storage
      this.orientation = orientation;
      this.decrementCommand = decrementCommand;
      this.incrementCommand = incrementCommand;
      // This order is required: calling InitEvents or ConfigureStyleProvider first would hand null
      // buttons and a null scale to the binding and theming calls.
      this.InitWidget();
      this.InitEvents();
      this.ConfigureStyleProvider();
    }

    #region Public properties

    /// <summary>
    /// Gets the plus button.
    /// </summary>
    /// <value>The plus button.</value>
    public ThemedImageButton PlusButton => this.plusButton;

    /// <summary>
    /// Gets the minus button.
    /// </summary>
    /// <value>The minus button.</value>
    public ThemedImageButton MinusButton => this.minusButton;

    /// <summary>
    /// Gets the slider.
    /// </summary>
    /// <value>The slider.</value>
    public Scale Slider => this.scale;

    #endregion


    /// <summary>
    /// Init events.
    /// </summary>
    private void InitEvents()
    {
      // Pairs the minus button with the decrement command and the plus button with the increment
      // command.
      this.disposables.Add(RepeatInputHelper.CreateBinding(this.minusButton, this.decrementCommand));
      this.disposables.Add(RepeatInputHelper.CreateBinding(this.plusButton, this.incrementCommand));
    }

    #region Private methods

    /// <summary>
    /// Inits widget.
    /// </summary>
    private void InitWidget()
    {
      // The scale spans 0.0 to 1.0 and hides its numeric value.
      this.scale = new Scale(this.orientation, 0.0, 1.0, -1)
      {
        Name = "UpDownScale",
        DrawValue = false,
        ValuePos = PositionType.Top,
        CanFocus = false
      };

      // Values are rounded to two decimals when they change, so 0.456 becomes 0.46.
      this.scale.RoundDigits = 2;

      if (this.orientation == Orientation.Horizontal)
      {
        this.scale.Inverted = false;
        this.scale.Vexpand = false;
        this.scale.Hexpand = true;
        this.scale.Halign = Align.Fill;
        this.scale.Valign = Align.Center;
      }
      else
      {
        // Inverting the vertical scale puts its 1.0 end at the top, next to the plus button in row
        // 0.
        this.scale.Inverted = true;
        this.scale.Vexpand = true;
        this.scale.Hexpand = false;
        this.scale.Valign = Align.Fill;
        this.scale.Halign = Align.Center;
      }

      // Each button requests 26 by 26 pixels and passes 10 for the image height and width, leaving
      // space around the icon.
      this.plusButton = new ThemedImageButton("IconsImages.Zoom_UpButtonPlus_alpha_40x40", false, height: 10, width: 10)
      {
        WidthRequest = 26,
        HeightRequest = 26
      };

      // Added here so Dispose releases the button along with the bindings.
      this.disposables.Add(this.plusButton);

      this.minusButton = new ThemedImageButton("IconsImages.Zoom_DownButtonMinus_alpha_40x40", false, height: 10, width: 10)
      {
        WidthRequest = 26,
        HeightRequest = 26
      };

      this.disposables.Add(this.minusButton);

      if (this.orientation == Orientation.Horizontal)
      {
        // Each 3-pixel margin sits on the side of the button that faces the scale.
        this.plusButton.MarginLeft = 3;

        this.minusButton.MarginRight = 3;

        // Columns 0, 1 and 2 hold minus, scale and plus, so the decreasing end is on the left.
        this.Attach(this.minusButton, 0, 0, 1, 1);

        this.Attach(this.scale, 1, 0, 1, 1);

        this.Attach(this.plusButton, 2, 0, 1, 1);
      }
      else
      {
        this.plusButton.MarginBottom = 3;

        this.minusButton.MarginTop = 3;

        // Rows 0, 1 and 2 hold plus, scale and minus, which matches the inverted vertical scale.
        this.Attach(this.plusButton, 0, 0, 1, 1);

        this.Attach(this.scale, 0, 1, 1, 1);

        this.Attach(this.minusButton, 0, 2, 1, 1);
      }
    }

    private void ConfigureStyleProvider()
    {
      // The "disabled" variable fills the {{$disabled}} state selectors: "insensitive" is paired
      // with GTK 3.18 and "disabled" with the null-version entry.
      VariableSubstitutionEngine variableEngine = new VariableSubstitutionEngine();
      variableEngine.Define("disabled", new System.Collections.Generic.List<VariableMapping>() {
          new VariableMapping(new GtkVersion(3, 18), "insensitive"),
          new VariableMapping(null, "disabled")});

      // The "slider" variable inserts a whole CSS block at {{$slider}}. The 3.18 block uses class
      // selectors such as .scale.trough, and the other block uses node selectors such as contents
      // > trough > slider.
      variableEngine.Define("slider", new System.Collections.Generic.List<VariableMapping>() {
          new VariableMapping(new GtkVersion(3, 18), INVALID_STYLE_SLIDER_3_18),
          new VariableMapping(null, INVALID_STYLE_SLIDER_LATEST)});


      ThemeCssProvider assignedCss = new ThemeCssProvider(INVALID_STYLE_CONTAINER, variableEngine);
      // The velbebex_slider and zoom_button classes given here are the ones the CSS selectors
      // below target.
      assignedCss.ThemeWidget(this.scale, new[] { "velbebex_slider" }, false);
      assignedCss.ThemeWidget(this.plusButton, "zoom_button", false);
      assignedCss.ThemeWidget(this.minusButton, "zoom_button", false);
      this.disposables.Add(assignedCss);
    }

    #endregion


    /// <summary>
    /// Base stylesheet: its colors come from theme placeholders, and the version-specific slider
    /// block is added at the end.
    /// </summary>
    private const string INVALID_STYLE_CONTAINER = @"
  @define-color normal_slider_ellipse {{CalculatorSliderEllipseColor}};
  @define-color hover_slider_ellipse {{CalculatorButtonPressedBackgroundColor}};
  @define-color pressed_slider_ellipse {{MultiStatePressedBackgroundColor}};
  @define-color slider_trench {{MultiStateDisabledForegroundColor}};

  @define-color button_bg_normal {{ButtonNormalBackgroundColor}};
  @define-color button_bg_hover {{ButtonHoverBackgroundColor}};
  @define-color button_bg_pressed {{ButtonPressedBackgroundColor}};
  @define-color button_bg_disabled {{ButtonDisabledBackgroundColor}};
  @define-color button_border_normal {{ButtonNormalBorderColor}};
  @define-color button_border_disabled {{ButtonDisabledBorderColor}};

.zoom_button {
  border-width: 1px;
  border-style: solid;
  border-radius: {{$fullCornerRadius}};
  border-color: @button_border_normal;
  background-color: @button_bg_normal;
}

.zoom_button:hover {
  background-color: @button_bg_hover;  
}

.zoom_button:active {
  background-color: @button_bg_hover;  
}

.zoom_button:{{$disabled}} {
  background-color: @button_bg_disabled; 
  border-color: @button_border_disabled;
}

{{$slider}}

";

    /// <summary>
    /// Slider rules written as class selectors, paired with GTK 3.18 in the "slider" variable.
    /// </summary>
    private const string INVALID_STYLE_SLIDER_3_18 = @"
.velbebex_slider.scale {
  background-color: @normal_slider_ellipse;
  border: 0px solid transparent;
  border-radius: 10px;
}

.velbebex_slider.scale:hover {
  background-color: @hover_slider_ellipse;
}

.velbebex_slider.scale:active {
  background-color: @pressed_slider_ellipse;
}

.velbebex_slider.scale.horizontal {
  margin: 2px 0px 2px 0px;
}

.velbebex_slider.scale.vertical {
  margin: 0px 2px 0px 2px;
}

.velbebex_slider.scale.trough {
  background-color: @slider_trench;
  border: 1px solid @slider_trench;
  margin: 6px;
}

.velbebex_slider.scale.trough.horizontal {
  margin: 6px 4px 6px 4px;
}

.velbebex_slider.scale.trough.vertical {
  margin: 4px 6px 4px 6px;
}
";

    /// <summary>
    /// Slider rules written as CSS node selectors, where negative margins let the 10-pixel handle
    /// reach past the trough.
    /// </summary>
    private const string INVALID_STYLE_SLIDER_LATEST = @"
.velbebex_slider.horizontal > contents {
  margin-left: 5px;
  margin-right: 5px;
}
.velbebex_slider.vertical > contents {
  margin-top: 5px;
  margin-bottom: 5px;
}

.velbebex_slider > contents > trough {
  background-color: @slider_trench;
  border: 1px solid @slider_trench;
  border-radius: {{$largeCornerRadius}};
}

.velbebex_slider > contents > trough > slider {
  min-height: 10px;
  min-width: 10px;
  border: 0px solid transparent;
  background-color: @normal_slider_ellipse;
  border-radius: {{$largeCornerRadius}};
}

.velbebex_slider.horizontal > contents > trough > slider {
  margin-top: -4px;
  margin-bottom: -4px;
}

.velbebex_slider.vertical > contents > trough > slider {
  margin-left: -4px;
  margin-right: -4px;
}

.velbebex_slider > contents > trough > slider:hover {
  background-color: @hover_slider_ellipse;
}

.velbebex_slider > contents > trough > slider:active {
  background-color: @pressed_slider_ellipse;
}
";


    /// <summary>
    /// Cleanup our widget.
    /// </summary>
    /// <param name="disposing">Whether we're disposing the parent.</param>
    protected override void Dispose(bool disposing)
    {
      // Owned resources are released only on an explicit dispose, and the base class is always
      // called.
      if (disposing)
      {
        disposables.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
