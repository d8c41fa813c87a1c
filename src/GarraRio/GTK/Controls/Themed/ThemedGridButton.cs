/*
 * Button whose only child is a grid with no spacing, aligned by the constructor arguments. Callers
 * place their content in ContentGrid. The corner methods add the partial-radius classes defined in
 * the ThemedButton stylesheet.
 */
using Gtk;
using Align = Gtk.Align;

namespace GarraRio.GTK.Controls.Themed
{
  public class ThemedGridButton : ThemedButton
  {
    private readonly Grid _gridContent = new Grid { ColumnSpacing = 0, RowSpacing = 0, Margin = 0 };

    public ThemedGridButton(bool isInverted = false,
      Align gridVerticalAlign = Align.Center,
      Align gridHorizontalAlign = Align.Center)
      : base(isInverted)
    {
      ContentGrid.Valign = gridVerticalAlign;
      ContentGrid.Halign = gridHorizontalAlign;
      // Clicking the button does not take keyboard focus.
      FocusOnClick = false;

      Add(ContentGrid);
    }

    public Grid ContentGrid => _gridContent;

    /// <summary>
    /// The corner methods only add classes. If two are combined, the one defined later in the
    /// stylesheet wins; for example, right_cornered overrides left_cornered.
    /// </summary>
    public void SetLeftSideCornered()
    {
      StyleContext.AddClass("left_cornered");
    }

    public void SetLeftTopCornered()
    {
      StyleContext.AddClass("topleft_cornered");
    }

    public void SetLeftBottomCornered()
    {
      StyleContext.AddClass("bottomleft_cornered");
    }

    public void SetRightSideCornered()
    {
      StyleContext.AddClass("right_cornered");
    }

    public void SetRightTopCornered()
    {
      StyleContext.AddClass("topright_cornered");
    }

    public void SetRightBottomCornered()
    {
      StyleContext.AddClass("bottomright_cornered");
    }

  }
}
