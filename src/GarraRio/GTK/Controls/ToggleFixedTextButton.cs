using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using GarraRioViews;
using Widget = Gtk.Widget;

namespace GarraRio.GTK.Controls
{
  /// <summary>
  /// The toggle fixed text button.
  /// </summary>
  public class ToggleFixedTextButton : FixedTextButton
  {
    /// <summary>
    /// Holds the selected-state CSS for this button; owned by the button and released in Dispose.
    /// </summary>
    private readonly ThemeCssProvider providerHelper;


    private readonly CompositeDisposable disposables = new CompositeDisposable();

    private const string INVALID_STYLE = @"
@define-color tftb_fg_selected {{ButtonSelectedForegroundColor}};
@define-color tftb_bg_selected {{ButtonSelectedBackgroundColor}};
@define-color tftb_border_selected {{ButtonNormalBorderColor}};

@define-color tftb_fg_hover {{ButtonHoverForegroundColor}};
@define-color tftb_bg_hover {{ButtonHoverBackgroundColor}};

@define-color tftb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color tftb_bg_pressed {{ButtonPressedBackgroundColor}};

.tftb_selected {
  background-color: @tftb_bg_selected;
  color: @tftb_fg_selected;
  border-radius: {{$normalCornerRadius}};
  border: 1px solid @tftb_border_selected;
}

.tftb_selected:hover {
  background-color: @tftb_bg_hover;
  color: @tftb_fg_hover;
}

.tftb_selected:active {
  background-color: @tftb_bg_pressed;
  color: @tftb_fg_pressed;
}
";

    /// <summary>
    /// Initializes a new instance of the <see cref="ToggleFixedTextButton"/> class.
    /// </summary>
    /// <param name="keepWidth">set to true to keep your width.</param>
    /// <param name="keepHeight">set to true to keep your height.</param>
    public ToggleFixedTextButton(bool keepWidth, bool keepHeight) : base(keepWidth, keepHeight)
    {
      providerHelper = new ThemeCssProvider(INVALID_STYLE);      
      disposables.Add(providerHelper);
    }

    /// <summary>
    /// Applies or removes the selected styling of the button.
    /// </summary>
    /// <param name="selected">Selected state. (bool)</param>
    protected void ToggleSelected(bool selected)
    {
      // No style context means the widget cannot be styled yet or any more, so the call is ignored
      // rather than failing.
      if (StyleContext == null)
      {
        return;
      }

      if (selected)
      {
        // Priority 800 lets the selected colours override the normal button theme at 600; adding
        // the provider twice for repeated true calls is left to GTK.
        StyleContext.AddProvider(providerHelper, 800);
        StyleContext.AddClass("tftb_selected");
      }
      else
      {
        StyleContext.RemoveClass("tftb_selected");
        StyleContext.RemoveProvider(providerHelper);
      }
    }

    /// <inheritdoc/>
    protected override void OnSizeAllocated(Rectangle allocation)
    {
      // Keeps the label 4 pixels narrower than the allocation, for example 96 for a 100-pixel
      // button, so text stays inside the border.
      LabelMaxWidth = allocation.Width - 4;
      base.OnSizeAllocated(allocation);
    }

    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Only managed disposal releases the CSS provider; on the finaliser path the native
        // objects are left to GTK.
        disposables.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
