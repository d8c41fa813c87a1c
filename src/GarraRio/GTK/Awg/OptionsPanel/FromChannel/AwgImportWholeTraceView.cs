using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRioViews;
using Velbebex.ViewModels.Awg.OptionsPanel.FromChannel;

namespace GarraRio.GTK.Awg.OptionsPanel.FromChannel
{
  /// <summary>
  /// View of <see cref="AwgImportWholeTraceViewModel"/>
  /// </summary>
  public class AwgImportWholeTraceView : Grid
  {
    #region Fields

    /// <summary>
    /// Shared by every instance and resolved from the container when the class is first used.
    /// </summary>
    static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(
      VelbebexIoC.DefaultInstanceName);

    private readonly AwgImportWholeTraceViewModel viewModel;

    /// <summary>
    /// Holds the child widgets, the CSS providers and the bindings, so disposing the view releases
    /// all of them together.
    /// </summary>
    private readonly CompositeDisposable eventSubscriptions = new();

    #endregion

    private FixedButton importWholeTrace;
    /// <summary>
    /// Resolved once, when the button is built, so this caption does not follow a later change of
    /// language.
    /// </summary>
    private readonly string importWholeTraceButtonTextKey = "SigGen.AwgImportWholeTraceButtonText";
    private readonly string awgOutputTextKey = "SigGen.Import";

    private readonly string buttonCss = @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};

.icon_button,
.icon_button * {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  font-size: {{$mediumFont}};
  color: @fb_fg_normal;
  background-color: @fb_bg_normal;
  border-color: @fb_border_normal;
}

.icon_button:hover,
.icon_button:hover * {
  color: @fb_fg_hover;
  background-color: @fb_bg_hover;
}

.icon_button:active,
.icon_button:active * {
  color: @fb_fg_pressed;
  background-color: @fb_bg_pressed;
}

.icon_button:{{$disabled}},
.icon_button:{{$disabled}} * {
  border-color: {{ButtonDisabledBorderColor}};
}";

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AwgImportWholeTraceView"/> class.
    /// </summary>
    /// <param name="vm">the viewmodel for this view. This is provided in the constructor as opposed to 
    /// just having a 'ViewModel' property. This is better as the contract is immediately clear and if we used
    /// reflection to load the Views, then the Views will be forced to have a parameterless constructor that can be 
    /// be called with the binding of the ViewModel left undone. AvaloniaUI default templates always use reflection 
    /// to load the Views!
    /// The viewmodel is an instance of <see cref="AwgImportWholeTraceViewModel"/></param>
    public AwgImportWholeTraceView(AwgImportWholeTraceViewModel vm)
    {
      // The view model is stored first because the two builders below read it.
      this.viewModel = vm;
      // The button must exist before InitializeChildComponents styles it and BindComponent
      // attaches the observer to it.
      InitializeComponent();
      InitializeChildComponents();
      BindComponent();

      // Called only after the bindings exist, so the state the view model pushes out on this
      // refresh reaches the button.
      this.viewModel.Invalidate();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the component.
    /// </summary>
    private void InitializeComponent()
    {
      var button_label = new Label()
      {
        Halign = Align.Start,
        Hexpand = true,
        Valign = Align.End,
        MarginTop = 15,
      };
      eventSubscriptions.Add(button_label);
      eventSubscriptions.Add(button_label.Localize(awgOutputTextKey, false));

      importWholeTrace = new FixedButton(localizer.GetString(importWholeTraceButtonTextKey), true, true)
      {
        Halign = Align.Start,
        Hexpand = false,
        MarginTop = 5,
        WidthRequest = 190,
        HeightRequest = 22,
      };

      eventSubscriptions.Add(importWholeTrace);

      Attach(button_label, 0, 0, 1, 1);
      Attach(importWholeTrace, 0, 1, 1, 1);

      var cssProvider = new ThemedCssProvider();
      eventSubscriptions.Add(cssProvider);
      cssProvider.ThemeWidget(button_label);
    }

    /// <summary>
    /// Initializes the child components.
    /// </summary>
    private void InitializeChildComponents()
    {
      var variables = new VariableSubstitutionEngine();
      // Picks the pseudo-class name for disabled widgets by GTK version: "insensitive" for the
      // version given here, "disabled" for any other.
      variables.Define("disabled", new List<VariableMapping>() {
        new VariableMapping(new GtkVersion(3, 18), "insensitive"),
        new VariableMapping(null, "disabled"),
      });

      // This provider fills in the placeholders in buttonCss, including $disabled, from the
      // variables defined above.
      var cssProvider = new ThemeCssProvider(buttonCss, variables);
      eventSubscriptions.Add(cssProvider);

      // Adds the icon_button class so the rules in buttonCss apply to the import button.
      cssProvider.ThemeWidget(importWholeTrace, "icon_button", false);
    }

    /// <summary>
    /// Binds the eventHandlers and properties for the components.
    /// </summary>
    private void BindComponent()
    {
      // Clicks on the button go to the view model's ImportWholeTrace; disposing the returned
      // subscription stops this.
      eventSubscriptions.Add(importWholeTrace.AttachObserver(viewModel.ImportWholeTrace));
    }

    /// <summary>
    /// Override the <see cref="Dispose(bool)"/> method to disconnect all events and
    /// dispose of all resources.
    /// </summary>
    /// <param name="disposing">
    /// true if the consumer has called Dispose method directly. 
    /// false if the system has called the finalized method directly.
    /// The consumer should dispose of all resources where true
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Also disposes the label, the button and both CSS providers, because they were all added
        // to this collection.
        eventSubscriptions.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
