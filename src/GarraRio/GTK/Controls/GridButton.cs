/*
 * A fixed-size flat button styled by an embedded CSS template that a ThemeCssProvider applies to
 * its widget tree. It starts with the base, normal and noborder classes. The public methods swap
 * these classes in pairs, and SelectionChanged keeps exactly one of normal, hinted or selected.
 * The provider is held in Disposable, and once that is disposed, selection changes are ignored.
 */
using System.Linq;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using GarraRioViews;
using Rectangle = Gdk.Rectangle;

namespace GarraRio.GTK.Controls
{
  public class GridButton : Button
  {
    /// <summary>
    /// *:hover has the same specificity as the single-class rules and comes after them, so hover
    /// colours override normal, hinted and selected. .hintable_button_base:active has two classes
    /// and beats hover. .highlighted inverts the normal colours, because gb_bg_Highlighted is
    /// defined from the normal foreground.
    /// </summary>
    private const string STYLE_STRING = @"
@define-color gb_fg_normal {{ButtonNormalForegroundColor}};
@define-color gb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color gb_bg_Highlighted {{ButtonNormalForegroundColor}};

@define-color gb_fg_hover {{ButtonHoverForegroundColor}};
@define-color gb_bg_hover {{ButtonHoverBackgroundColor}};

@define-color gb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color gb_bg_pressed {{ButtonPressedBackgroundColor}};

@define-color gb_fg_selected {{ButtonSelectedForegroundColor}};
@define-color gb_bg_selected {{ButtonSelectedBackgroundColor}};

@define-color gb_hinted_line {{ButtonNormalForegroundColor}};

.hintable_button_base {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  font-size: {{$mediumFont}};
}

.hintable_button_base:active,
.hintable_button_base:active * {
  color: @gb_fg_pressed;
  background-image: none;
  background-color: @gb_bg_pressed;
}

.normal,
.normal * {
  color: @gb_fg_normal;
  background-color: @gb_bg_normal;
  border-color: transparent;
}

.highlighted,
.highlighted * {
  color: @gb_bg_normal;
  background-color: @gb_bg_Highlighted;
  border-color: transparent;
}

.noborder,
.noborder * {
  border-color: transparent;
}

.hasborder,
.hasborder * {
  border-color: {{MultiStateNormalBorderColor}};
}

.hinted,
.hinted *{
  color: @gb_fg_normal;
  background-image: none;
  background-color: @gb_bg_normal;
  border-image: none;
  border-color: @gb_hinted_line;
}

.selected,
.selected * {
  color: @gb_fg_selected;
  background-image: none;
  background-color: @gb_bg_selected;
}

*:hover,
*:hover * {
  color: @gb_fg_hover;
  background-image: none;
  background-color: @gb_bg_hover;
}

.normal:active,
.selected:active {
  border-color: transparent;
}
";
    /// <summary>
    /// Protected so subclasses can add their own disposables, which are released with the provider.
    /// </summary>
    protected readonly CompositeDisposable Disposable = new CompositeDisposable();

    public GridButton()
    {
      SetupSettings();
    }

    private void SetupSettings()
    {
      Valign = Align.Center;
      HeightRequest = 30;
      Halign = Align.Start;
      WidthRequest = 60;
      Relief = ReliefStyle.None;
      Margin = 1;
      ThemeCssProvider provider = new ThemeCssProvider(STYLE_STRING, null);
      Disposable.Add(provider);

      // The button starts with the normal look and no border, and the later methods replace these
      // classes.
      provider.ApplyThemeToWidgetTree(this, new[] { "hintable_button_base", "normal", "noborder" });
    }

    public void AddBorder()
    {
      StyleContext.RemoveClass("noborder");
      StyleContext.AddClass("hasborder");
    }

    public void RemoveBorder()
    {
      StyleContext.RemoveClass("hasborder");
      StyleContext.AddClass("noborder");
    }

    public void MakeBackgroundHighlighted()
    {
      // "highlighted" is not in StyleClasses, so SelectionChanged later leaves it in place while
      // it adds or removes "normal".
      StyleContext.RemoveClass("normal");
      StyleContext.AddClass("highlighted");
    }

    public void MakeTextBold()
    {
      StyleContext.AddClass("velbebex_bold_text");
    }


    private static readonly string[] StyleClasses = { "normal", "hinted", "selected" };

    /// <summary>
    /// Example: going from "selected" to "hinted" removes "selected", skips "normal" if it is
    /// absent, then adds "hinted"; the chosen class itself is never removed, so calling this twice
    /// with the same name is harmless.
    /// </summary>
    private void SetStyleClass(string className)
    {
      foreach (string styleClass in StyleClasses.Where(a => a != className))
      {
        if (StyleContext.ListClasses().Any(a => a == styleClass))
        {
          StyleContext.RemoveClass(styleClass);
        }
      }

      StyleContext.AddClass(className);
    }

    public virtual void SelectionChanged(bool selected, bool hinted = false)
    {
      // After disposal the provider is gone, so style changes are skipped instead of touching a
      // torn-down widget.
      if (Disposable.IsDisposed)
      {
        return;
      }
      
      // selected with hinted gives "hinted", selected alone gives "selected", and unselected gives
      // "normal" whatever hinted is.
      SetStyleClass(selected ? hinted ? "hinted" : "selected" : "normal");
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Disposable.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
