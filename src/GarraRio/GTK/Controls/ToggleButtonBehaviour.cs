using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using GarraRioViews;
using Widget = Gtk.Widget;

namespace GarraRio.GTK.Controls
{
  /// <summary>
  /// A behaviour that attaches a viewmodel to an enabled-state boolean expression on a
  /// <see cref="FixedButton"/> that causes the button to adopt different theme settings to
  /// indicate that it has toggled its enabled state.
  /// It should be held by subclasses of <see cref="FixedButton"/> and styles the button using the
  /// "ButtonSelected[Foreground|Background]Color" theme colors for the "toggleButtonSelected" CSS class.
  /// </summary>
  /// <typeparam name="T">The viewmodel type.</typeparam>
  public class ToggleButtonBehaviour<T> : IDisposable where T : ViewModelBase
  {
    /// <summary>
    /// Theme colour names in double braces and $-prefixed names are placeholders that
    /// ThemeCssProvider substitutes before the CSS is loaded; the cti_ prefix keeps these colour
    /// names apart from other providers' definitions.
    /// </summary>
    private const string INVALID_STYLE =
                           @"
    @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};
    @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};
    @define-color cti_border_selected {{ButtonNormalBorderColor}};

    @define-color cti_fg_hover {{ButtonHoverForegroundColor}};
    @define-color cti_bg_hover {{ButtonHoverBackgroundColor}};

    @define-color cti_fg_pressed {{ButtonPressedForegroundColor}};
    @define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};

    .toggleButtonSelected {
      background-color: @cti_bg_selected;
      color: @cti_fg_selected;
      border-radius: {{$normalCornerRadius}};
      border: 1px solid @cti_border_selected;
    }

    .toggleButtonSelected:hover {
      background-color: @cti_bg_hover;
      color: @cti_fg_hover;
    }

    .toggleButtonSelected:active {
      background-color: @cti_bg_pressed;
      color: @cti_fg_pressed;
    }
";

    private readonly ThemeCssProvider providerHelper;


    /// <summary>
    /// Set only after the subscriptions are disposed, so a callback already in flight checks it and
    /// leaves the button's style untouched.
    /// </summary>
    private bool disposed;
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="targetButton">The button we want this behaviour managed for visual changes.</param>
    /// <param name="viewModel">The viewmodel to listen to for changes.</param>
    /// <param name="isEnabledExpression">
    /// The expression that is true when the button's enabled visual should be active.
    /// </param>
    public ToggleButtonBehaviour(FixedButton targetButton, T viewModel, Expression<Func<bool>> isEnabledExpression)
    {
      // One provider per behaviour, added to and removed from the button's style context as the
      // flag changes, and disposed with the subscriptions.
      providerHelper = new ThemeCssProvider(INVALID_STYLE);
      disposables.Add(providerHelper);
      AttachIsSelectedHandlerToButton(targetButton, viewModel, isEnabledExpression);
    }

    /// <summary>
    /// The callback runs whenever the expression's value changes; enabling adds the provider before
    /// the class so the class rules exist when it applies, and disabling removes them in the
    /// reverse order.
    /// </summary>
    private void AttachIsSelectedHandlerToButton(FixedButton targetButton, T viewModel, Expression<Func<bool>> isEnabledExpression)
    {
      disposables.Add(viewModel.AttachMethodUp(isEnabledExpression, (isEnabled) =>
      {
        // Guards against a notification that arrives after Dispose, when the provider it would add
        // has already been disposed.
        if (disposed)
        {
          return;
        }

        var sc = targetButton.StyleContext;
        if (isEnabled)
        {
          // Priority 800 sits above the application priority of 600, so these rules override the
          // button's ordinary theme while selected.
          sc.AddProvider(providerHelper, 800);
          sc.AddClass("toggleButtonSelected");
        }
        else
        {
          sc.RemoveClass("toggleButtonSelected");
          sc.RemoveProvider(providerHelper);
        }
      }));
    }

    /// <summary>
    /// Dispose method of the IDisposable interface. Disposes of the ToggleButtonBehaviour and its reactive subscriptions.
    /// </summary>
    public void Dispose()
    {
      // Disposing the subscriptions first stops further notifications before the flag is raised;
      // the provider is disposed in the same call.
      disposables.Dispose();
      disposed = true;
    }
  }
}
