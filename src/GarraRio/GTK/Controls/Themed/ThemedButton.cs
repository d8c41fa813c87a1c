/*
 * Abstract base that restyles a SelectedButton with a stylesheet built during construction. The
 * colour names in the stylesheet swap foreground and background roles when the button is inverted.
 * The disabled pseudo-class name is substituted according to the GTK version. The CSS provider is
 * applied to the widget tree and kept for disposal. After that, the stock button class is replaced
 * by the ptib classes, the selected flag picks one selection class, and Rounded and Bordered add
 * or remove their own classes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.Controls.Themed
{
  public abstract class ThemedButton : SelectedButton
  {
    /// <summary>
    /// Must match the literal used in Rounded, which adds and removes this class by its text.
    /// </summary>
    internal const string CorneredClass = "ptib_cornered";
    internal const string NormalClass = "ptib_normal";

    /// <summary>
    /// These classes are treated as mutually exclusive: UpdateSelectionClass removes every other
    /// one before adding the one it chose.
    /// </summary>
    private static readonly string[] SelectionClasses = { "ptib_selected", NormalClass, "ptib_highlight" };

    protected readonly bool IsInverted;
    /// <summary>
    /// Holds the CSS provider created in InitialiseButton and is disposed on an explicit Dispose.
    /// </summary>
    protected readonly CompositeDisposable Disposable = new CompositeDisposable();

    private bool _isRounded;
    private bool _isBordered;

    protected ThemedButton(bool isInverted = false)
    {
      // This must be set before InitialiseButton runs, because InitialiseButton reads it through
      // DefaultCssStyle to build the stylesheet.
      IsInverted = isInverted;
      InitialiseButton();
    }

    public bool Rounded
    {
      get
      {
        return _isRounded;
      }
      set
      {
        // An unchanged value returns early, so repeated sets cause no style changes.
        if (value == _isRounded) return;

        _isRounded = value;

        // The HasClass checks keep the class in step with the flag without adding it twice or
        // removing it when it is absent.
        if (StyleContext.HasClass("ptib_cornered") && !_isRounded)
          StyleContext.RemoveClass("ptib_cornered");

        if (!StyleContext.HasClass("ptib_cornered") && _isRounded)
          StyleContext.AddClass("ptib_cornered");
      }
    }

    public bool Bordered
    {
      get => _isBordered;
      set
      {
        if (_isBordered == value) return;

        _isBordered = value;

        if (StyleContext.HasClass("ptib_bordered") && !_isBordered)
          StyleContext.RemoveClass("ptib_bordered");

        if (!StyleContext.HasClass("ptib_bordered") && _isBordered)
          StyleContext.AddClass("ptib_bordered");
      }
    }

    protected virtual string DefaultCssStyle
    {
      get
      {
        // Example: when not inverted, the MultiState foreground colours become ptib_fg_* and the
        // background colours become ptib_bg_*. When inverted they swap, so rules such as the hover
        // rule using @ptib_fg_hover paint with the background colour.
        var sourceColourToken = IsInverted ? "bg" : "fg";
        var destinationColourToken = IsInverted ? "fg" : "bg";

        // Of the $-variables here, only {{$disabled}} is defined, in the dictionary built by
        // InitialiseButton.
        return @"
@define-color ptib_" + sourceColourToken + @"_normal {{MultiStateNormalForegroundColor}};
@define-color ptib_" + sourceColourToken + @"_pressed {{MultiStatePressedForegroundColor}};
@define-color ptib_" + sourceColourToken + @"_disabled {{MultiStateDisabledForegroundColor}};
@define-color ptib_" + sourceColourToken + @"_selected {{MultiStateSelectedForegroundColor}};
@define-color ptib_" + sourceColourToken + @"_hover {{MultiStateHoverForegroundColor}};
@define-color ptib_border_normal {{ButtonNormalBorderColor}};

@define-color ptib_" + destinationColourToken + @"_normal {{MultiStateNormalBackgroundColor}};
@define-color ptib_" + destinationColourToken + @"_pressed {{MultiStatePressedBackgroundColor}};
@define-color ptib_" + destinationColourToken + @"_disabled {{MultiStateDisabledBackgroundColor}};
@define-color ptib_" + destinationColourToken + @"_selected {{MultiStateSelectedBackgroundColor}};
@define-color ptib_" + destinationColourToken + @"_hover {{MultiStateHoverBackgroundColor}};
@define-color ptib_border_disabled {{ButtonDisabledBorderColor}};

@define-color gb_bg_Highlighted {{UpDownGroupContainerHighlightedBackgroundColor}};

.ptib_button,
.ptib_button * {
  box-shadow: none;
  text-shadow: none;
  border: 0px solid @ptib_border_normal;
  border-image: none;
  background-image: none;
}

.ptib_button_text {
  font-size: {{$xsmallFont}};
}

.ptib_button:hover,
.ptib_button:hover *{
  color: @ptib_fg_hover;
  background-color: @ptib_bg_hover;
  background-image: none;
}

.ptib_button:active,
.ptib_button:active * {
  color: @ptib_fg_pressed;
  background-color: @ptib_bg_pressed;
  background-image: none;
}

.ptib_button:{{$disabled}},
.ptib_button:{{$disabled}} * {
  background-color: @ptib_bg_disabled;
  background-image: none;
  border-color: @ptib_border_normal;
}

.ptib_normal{
  color: @ptib_fg_normal;
}

.ptib_highlight
{
  color: @ptib_fg_normal;
  background-color: @gb_bg_Highlighted;
}

.ptib_selected,
.ptib_selected *
{
  color: @ptib_fg_selected;
  background-color: @ptib_bg_selected;
}

.ptib_bordered
{
  border-width: 1px;
}

.ptib_cornered{
  border-radius: {{$normalCornerRadius}};
  border-style: solid;
}

.ptib_Topcornered
{
  border-radius: {{$normalCornerRadius}} {{$normalCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}};
  border-style: solid;
}

.left_cornered{
border-radius: {{$normalCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}} {{$normalCornerRadius}};
}

.bottomleft_cornered{
border-radius: {{$noneCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}} {{$normalCornerRadius}};
}

.topleft_cornered{
border-radius: {{$normalCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}};
}

.right_cornered{
border-radius: {{$noneCornerRadius}} {{$normalCornerRadius}} {{$normalCornerRadius}} {{$noneCornerRadius}};
}

.topright_cornered{
border-radius: {{$noneCornerRadius}} {{$normalCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}};
}

.bottomright_cornered{
border-radius: {{$noneCornerRadius}} {{$noneCornerRadius}} {{$normalCornerRadius}} {{$noneCornerRadius}};
}
";
      }
    }

    /// <summary>
    /// Runs inside the base constructor, so a DefaultCssStyle override in a subclass executes
    /// before that subclass's constructor body and must not rely on fields that body sets.
    /// </summary>
    private void InitialiseButton()
    {
      var dictionary = new VariableSubstitutionEngine();

      // The GTK 3.18 entry supplies insensitive as the pseudo-class name, and the null-version
      // entry supplies disabled.
      dictionary.Define("disabled", new List<VariableMapping>
      {
         new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
         new VariableMapping(null, "disabled")
      });

      var ctdp = new ThemeCssProvider(DefaultCssStyle, dictionary);

      // No classes are passed here; the ptib classes are added directly below.
      ctdp.ApplyThemeToWidgetTree(this, new string[0]);

      // Removing the stock class stops theme rules for .button from matching this widget.
      StyleContext.RemoveClass("button");

      StyleContext.AddClasses("ptib_button", "ptib_button_text");
      Disposable.Add(ctdp);
    }

    protected override void UpdateButtonSelectedStylePerFlag(bool isSelected)
    {
      UpdateSelectionClass(isSelected ? "ptib_selected" : NormalClass);
    }

    private void UpdateSelectionClass(string classToAdd)
    {
      // Example: choosing ptib_selected removes ptib_normal and ptib_highlight if they are
      // present, then adds ptib_selected, leaving a single selection class.
      foreach (var existingSelectionClass in SelectionClasses.Where(c => c != classToAdd))
      {
        if (StyleContext.ListClasses().Any(c => c == existingSelectionClass))
        {
          StyleContext.RemoveClass(existingSelectionClass);
        }
      }

      StyleContext.AddClass(classToAdd);
    }

    protected override void Dispose(bool disposing)
    {
      // base.Dispose runs only when disposing is false, which is the finaliser path.
      if (disposing)
      {
        Disposable.Dispose();
        this.SafeRemove();
        // GTK may still signal the button (its own click handler disposed it, or the pointer still
        // rests on it): its wrapper stays until GTK lets the button go and the finaliser releases it
        // then. Released now, those signals would find none (GLib.MissingIntPtrCtorException).
        System.GC.ReRegisterForFinalize(this);
        return;
      }

      base.Dispose(disposing);
    }
  }
}
