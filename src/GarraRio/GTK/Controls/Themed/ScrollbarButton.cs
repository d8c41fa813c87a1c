/*
 * Centred image button that adds the scroller track colour, including in the disabled state, to
 * the inherited stylesheet and squares its rounded corners.
 */
using Gtk;
using Velbebex.Services.Themes;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRio.GTK.Controls.Themed
{
  public class ScrollbarButton : ThemedImageButton
  {
    public ScrollbarButton(int width, int height, string resourceId)
      : base(resourceId, false, width, height, Align.Center, Align.Center)
    {
      StyleContext.AddClasses("scrollbar_button", "rounded");
    }

    public void SetImageState(ThemedIconState state)
    {
      // Lets callers set the icon state directly, whatever the widget's GTK state is.
      ThemedImage.CurrentState = state;
    }

    private const string ScrollbarButtonCssStyle = @"
@define-color scrollbar_button_bg_normal {{ScrollerTrackNormalColor}};

.scrollbar_button {
  background-color: @scrollbar_button_bg_normal;
}

.scrollbar_button:{{$disabled}} {
  background-color: @scrollbar_button_bg_normal;
}

.scrollbar_button.rounded {
  border-radius: 0;
}
";

    protected override string DefaultCssStyle
    {
      // These rules are appended after the base rules, so at equal specificity they take
      // precedence.
      get { return base.DefaultCssStyle + ScrollbarButtonCssStyle; }
    }
  }
}
