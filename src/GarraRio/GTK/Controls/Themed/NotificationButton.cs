/*
 * Styles a themed button with its own notification colours, full corner radius and bold medium
 * text. The CSS template holds only the style variable, which a VariableSubstitutionEngine defines
 * with two complete stylesheets tagged by GTK version. The resulting ThemeCssProvider is attached
 * to this button under the ntfButton class and kept until Dispose.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.Controls.Themed
{
  public class NotificationButton : ThemedButton
  {
    /// <summary>
    /// This is only a placeholder; the real rules come from whichever stylesheet the style variable
    /// resolves to.
    /// </summary>
    private const string ButtonCssStyle = @"
    {{$style}}
    ";

    private const string ButtonCssStyleGtk3_18Onwards = @"
    @define-color ntf_normal_background {{NotificationButtonNormalBackgroundColor}};
    @define-color ntf_hover_background {{NotificationButtonHoverBackgroundColor}};
    @define-color ntf_normal_foreground {{NotificationButtonNormalForegroundColor}};
    @define-color ntf_pressed_foreground {{ButtonSelectedBackgroundColor}};

    .ntfButton {
      background-color: @ntf_normal_background;
      color: @ntf_normal_foreground;
      border-radius: {{$fullCornerRadius}};
      padding: 0px;
      font-family: Roboto Regular;
      font-size: {{$mediumFont}};
      font-weight: bold;
    }

    .ntfButton:hover {
      background-color: @ntf_hover_background;
    }

    .ntfButton:active {
      background-color: @ntf_hover_background;
      color: @ntf_pressed_foreground;
    }
    ";

    /// <summary>
    /// Differs from the 3.18-onwards sheet only in the hover background, which here uses
    /// ButtonPressedBackgroundColor.
    /// </summary>
    private const string ButtonCssStyleGtkPre3_18 = @" 
    @define-color ntf_normal_background {{NotificationButtonNormalBackgroundColor}};
    @define-color ntf_hover_background {{ButtonPressedBackgroundColor}};
    @define-color ntf_normal_foreground {{NotificationButtonNormalForegroundColor}};
    @define-color ntf_pressed_foreground {{ButtonSelectedBackgroundColor}};

    .ntfButton {
      background-color: @ntf_normal_background;
      color: @ntf_normal_foreground;
      border-radius: {{$fullCornerRadius}};
      padding: 0px;
      font-family: Roboto Regular;
      font-size: {{$mediumFont}};
      font-weight: bold;
    }

    .ntfButton:hover {
      background-color: @ntf_hover_background;
    }

    .ntfButton:active {
      background-color: @ntf_hover_background;
      color: @ntf_pressed_foreground;
    }
    ";

    private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

    public NotificationButton()
      : base()
    {
      Initialise();
    }

    private void Initialise()
    {
      SetButtonCssStyle();
    }

    private void SetButtonCssStyle()
    {
      var dictionary = new VariableSubstitutionEngine();

      // The GTK 3.18 entry carries the 3.18-onwards sheet, and the entry with a null version
      // carries the other one.
      dictionary.Define("style", new List<VariableMapping>
      {
        new VariableMapping(new GtkVersion(3, 18, null), ButtonCssStyleGtk3_18Onwards),
        new VariableMapping(null, ButtonCssStyleGtkPre3_18)
      });

      var cssProvider = new ThemeCssProvider(ButtonCssStyle, dictionary);

      // Every selector in both sheets targets the ntfButton class named here.
      cssProvider.ThemeWidget(this, new[] { "ntfButton" }, false);

      // Once the stock button class is removed, theme rules written for .button no longer match
      // this widget.
      StyleContext.RemoveClass("button");
      _compositeDisposable.Add(cssProvider);
    }

    /// <summary>
    /// Only an explicit dispose releases the CSS provider; the finaliser path goes straight to the
    /// base.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _compositeDisposable.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
