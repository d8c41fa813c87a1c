namespace GarraRio.GTK.Controls
{
  using System;
  using System.Collections.Generic;
  using System.Reactive.Disposables;
  using System.Windows.Input;
  using Gdk;
  using Gtk;
  using GarraRio.GTK.Helpers.Theme;
  using GarraRioViews;
  using Widget = Gtk.Widget;

  /// <summary>
  /// Up down group: A 4-part UI container consisting of a container that has buttons on either side of it.
  /// </summary>
  public class UpDownGroup : Frame
  {
    /// <summary>
    /// LozengeHover - invokes an callback - passing in the state flags whenever our container's hover event is triggered.
    /// </summary>
    public event Action<StateFlags> LozengeHover
    {
      // Lock-free add: retries until no other thread changed the handler list between reading and
      // swapping it, as field-like events do.
      add
      {
        var prior = LozengeHoverHandler;
        Action<StateFlags> comparand;
        do
        {
          comparand = prior;
          Action<StateFlags> newValue = (Action<StateFlags>)Delegate.Combine(comparand, value);
          prior = System.Threading.Interlocked.CompareExchange<Action<StateFlags>>(ref LozengeHoverHandler, newValue, comparand);
        }
        while (prior != comparand);
      }

      // Removing a handler that was never added leaves the list unchanged and the loop ends after
      // one pass.
      remove
      {
        var prior = LozengeHoverHandler;
        Action<StateFlags> comparand;
        do
        {
          comparand = prior;
          Action<StateFlags> newValue = (Action<StateFlags>)Delegate.Remove(comparand, value);
          prior = System.Threading.Interlocked.CompareExchange<Action<StateFlags>>(ref LozengeHoverHandler, newValue, comparand);
        }
        while (prior != comparand);
      }
    }

    private Button leftButton;
    private Button rightButton;

    // Glade storage
    private readonly Widget containedWidget;
    /// <summary>
    /// Each visible flag decides both whether the button is shown and whether it is packed at all;
    /// a hidden side gets 4 pixels of margin instead.
    /// </summary>
    private readonly bool upButtonVisible;
    private readonly bool downButtonVisible;
    private readonly bool doLargeBorderRadius;
    private readonly int buttonWidth;
    private readonly bool showBorder;

    // Commands to execute when triggered.
    private readonly ICommand cmdUp;
    private readonly ICommand cmdDown;

    // press locking for our repeating past the first event.
    private const uint IGNORE_TOO_QUICK = 60;
    private uint lastEventTime;

    private Action<StateFlags> LozengeHoverHandler;

    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private bool useScrollEvent = true;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="childWidget">The contained widget.</param>
    /// <param name="upButtonVisible">Whether to show the up button.</param>
    /// <param name="downButtonVisible">Whether to show the down button.</param>
    /// <param name="buttonWidth">The width passed to the buttons.</param>
    /// <param name="largeRadius">Whether the corner radius is large.</param>
    /// <param name="showBorder">Whether to show a border.</param>
    /// <param name="upCommand">Command to execute when the up button is pressed.</param>
    /// <param name="downCommand">Command to execute when the down button is pressed.</param>
    public UpDownGroup(
      Widget childWidget,
      bool upButtonVisible = true,
      bool downButtonVisible = true,
      int buttonWidth = 25,
      bool largeRadius = false,
      bool showBorder = true,
      ICommand upCommand = null,
      ICommand downCommand = null)
    {
      // Our storage
      containedWidget = childWidget;
      // All settings must be stored before InitWidget, which reads them to build and style the
      // layout.
      this.upButtonVisible = upButtonVisible;
      this.downButtonVisible = downButtonVisible;
      this.doLargeBorderRadius = largeRadius;
      this.buttonWidth = buttonWidth;
      this.showBorder = showBorder;
      this.cmdUp = upCommand;
      this.cmdDown = downCommand;

      InitWidget();
    }

    /// <summary>
    /// Init widget.
    /// </summary>
    private void InitWidget()
    {
      Name = "UpDownGroupBox";
      Valign = Align.Center;
      Halign = Align.Center;
      CanFocus = false;

      // Instantiate the up/down buttons.
      leftButton = new Button()
      {
        Visible = downButtonVisible,
        Relief = ReliefStyle.None,
        Name = "UpDownGroupLeftButton",
        Valign = Align.Fill,
        Halign = Align.Fill,
        CanFocus = false,
        FocusOnClick = false,
        WidthRequest = buttonWidth - 1,
      };

      // The right button is the up button and the left the down button, matching the UpButton and
      // DownButton properties.
      rightButton = new Button()
      {
        Visible = upButtonVisible,
        Relief = ReliefStyle.None,
        Name = "UpDownGroupRightButton",
        Valign = Align.Fill,
        Halign = Align.Fill,
        CanFocus = false,
        FocusOnClick = false,
        WidthRequest = buttonWidth - 1,
      };

      // Names set here are the CSS ids the group stylesheet targets; SetSelectedState later swaps
      // this name to change the background.
      containedWidget.Visible = true;

      containedWidget.Name = "UpDownGroupContainer";


      containedWidget.Valign = Align.Fill;
      containedWidget.Halign = Align.Fill;

      // Add the notify handlers.
      containedWidget.EnterNotifyEvent += OnEnterNotifyEvent;
      containedWidget.LeaveNotifyEvent += OnLeaveNotifyEvent;
      HBox innerBox = new HBox()
      {
        Name = "UpDownGroupInside",
        Valign = Align.Fill,
        Vexpand = false,
        Halign = Align.Fill,
        Hexpand = false,
      };

      if (downButtonVisible)
      {
        innerBox.PackStart(leftButton, false, false, 0);
      }
      else
      {
        // padding
        containedWidget.MarginLeft = 4;
      }

      // fixed box used to disallow the widget to take on the full width of the buttons if required.
      FixedBox fixedBox = new FixedBox(true, true);
      // Wrapping the child in a FixedBox keeps it from growing into the buttons' width.
      fixedBox.Add(containedWidget);
      innerBox.PackStart(fixedBox, true, true, 0);

      if (upButtonVisible)
      {
        innerBox.PackStart(rightButton, false, false, 0);
      }
      else
      {
        // padding.
        containedWidget.MarginRight = 4;
      }

      // Ensure this style container will detect pressing up and down but not consume.
      containedWidget.AddEvents((int)EventMask.ScrollMask);

      // Styling runs after packing so every named widget exists when the provider is attached.
      Add(innerBox);
      ConfigureStyleProvider();
    }

    /// <summary>
    /// Gets the up button.
    /// </summary>
    /// <value>The up button.</value>
    public Button UpButton => rightButton;

    /// <summary>
    /// Gets the down button.
    /// </summary>
    /// <value>The down button.</value>
    public Button DownButton => leftButton;

    /// <summary>
    /// Gets or sets the width request of this widget and its contained widget.
    /// </summary>
    /// <value>The width of the request.</value>
    public new int WidthRequest
    {
      // Hides the base property so the child gets the same width request and the group does not
      // shrink below it.
      get
      {
        return base.WidthRequest;
      }

      set
      {
        containedWidget.WidthRequest = value;
        base.WidthRequest = value;
      }
    }

    /// <summary>
    ///  Gets or sets a value indicating whether this widget and its contained widget are sensitive.
    /// </summary>
    /// <value><c>true</c> if sensitive; otherwise, <c>false</c>.</value>
    public new bool Sensitive
    {
      get
      {
        return base.Sensitive;
      }

      // The child is set explicitly as well so its disabled styling tracks the group.
      set
      {
        containedWidget.Sensitive = value;
        base.Sensitive = value;
      }
    }

    /// <summary>
    /// Configures the style provider.
    /// </summary>
    private void ConfigureStyleProvider()
    {
      // GTK 3.18 and earlier name the disabled state pseudo-class "insensitive"; later versions
      // use "disabled".
      VariableSubstitutionEngine variableEngine = new VariableSubstitutionEngine();
      variableEngine.Define("disabled", new List<VariableMapping>() {
          new VariableMapping(new GtkVersion(3, 18), "insensitive"),
          new VariableMapping(null, "disabled")});

      ThemeCssProvider assignedCss = new ThemeCssProvider(ConstructStyle(), variableEngine);
      assignedCss.ThemeWidget(this, String.Empty, false);
      assignedCss.ThemeWidget(this.rightButton, String.Empty, false);
      assignedCss.ThemeWidget(this.leftButton, String.Empty, false);
      assignedCss.ThemeWidget(this.containedWidget, String.Empty, false);
      // Copies the child's tooltip to the group so hovering over the buttons shows it too.
      TooltipMarkup = containedWidget.TooltipMarkup;
      disposables.Add(assignedCss);
    }

    /// <summary>
    /// Constructs the style.
    /// </summary>
    /// <returns>The style.</returns>
    private string ConstructStyle()
    {
      // Outer radius is one pixel larger than the inner, for example 5 outside a 4-pixel inner
      // radius, so the 1-pixel border wraps the rounded buttons.
      int borderRadius = doLargeBorderRadius ? NumericConstants.EngineeringPrecision : NumericConstants.SmallPrecision;
      // Plain text tokens are replaced here; the double-brace tokens are left for
      // ThemeCssProvider.
      return INVALID_STYLE
        .Replace("BORDER_RADIUS_VALUE", borderRadius.ToString())
        .Replace("BORDER_RADIUS_OUTER_VALUE", (borderRadius + 1).ToString())
        .Replace("BORDER_STYLE", (showBorder ? "solid" : "none"));
    }

    /// <summary>
    /// Gets a string representing the CSS format containing the invalid style variables.
    /// </summary>
    /// <value>The CSS string.</value>
    private string INVALID_STYLE =>
      @"
@define-color pudg_border {{UpDownGroupEnabledBorderColor}};
@define-color pudg_border_insensitive {{UpDownGroupDisabledBorderColor}};

@define-color pudg_fg_button {{UpDownButtonNormalForegroundColor}};
@define-color pudg_bg_button {{UpDownButtonNormalBackgroundColor}};

@define-color pudg_fg_button_hover {{UpDownButtonHoverForegroundColor}};
@define-color pudg_bg_button_hover {{UpDownButtonHoverBackgroundColor}};

@define-color pudg_fg_button_insensitive {{UpDownButtonDisabledForegroundColor}};
@define-color pudg_bg_button_insensitive {{UpDownButtonDisabledBackgroundColor}};

@define-color pudg_fg_button_active {{UpDownButtonPressedForegroundColor}};
@define-color pudg_bg_button_active {{UpDownButtonPressedBackgroundColor}};

@define-color pudg_fg_child {{UpDownGroupContainerEnabledForegroundColor}};
@define-color pudg_bg_child {{UpDownGroupContainerEnabledBackgroundColor}};

@define-color pudg_fg_child_insensitive {{UpDownGroupContainerDisabledForegroundColor}};
@define-color pudg_bg_child_insensitive {{UpDownGroupContainerDisabledBackgroundColor}};

@define-color pudg_bg_child_selected {{UpDownGroupContainerHighlightedBackgroundColor}};

#UpDownGroupBox {
  border-radius: BORDER_RADIUS_OUTER_VALUEpx;
  border-style: BORDER_STYLE;
  border-color: @pudg_border;
  border-width: 1px;
  background-color: @pudg_bg_child;
  font-size: {{$mediumFont}};
}

#UpDownGroupBox:{{$disabled}} {
  border-color: @pudg_border_insensitive;
}

#UpDownGroupLeftButton {
  border-top-left-radius: BORDER_RADIUS_VALUEpx;
  border-bottom-left-radius: BORDER_RADIUS_VALUEpx;
  border-top-right-radius: {{$noneCornerRadius}};
  border-bottom-right-radius: {{$noneCornerRadius}};
}

#UpDownGroupRightButton {
  border-top-left-radius: {{$noneCornerRadius}};
  border-bottom-left-radius: {{$noneCornerRadius}};
  border-top-right-radius: BORDER_RADIUS_VALUEpx;
  border-bottom-right-radius: BORDER_RADIUS_VALUEpx;
}

.up_down_group_button {
  border-top-left-radius: {{$noneCornerRadius}};
  border-bottom-left-radius: {{$noneCornerRadius}};
  border-top-right-radius: BORDER_RADIUS_VALUEpx;
  border-bottom-right-radius: BORDER_RADIUS_VALUEpx;
}

#UpDownGroupContainer,
#UpDownGroupLeftButton,
#UpDownGroupRightButton,
.up_down_group_button
{
  border-style: solid;
  border-width: 0px;
}

#UpDownGroupContainer {
  background-image: none;
  background-color: @pudg_bg_child;
  color: @pudg_fg_child;
  border-radius:{{$noneCornerRadius}};
  padding: 4px;
}

#UpDownGroupContainerSelected {
  background-image: none;
  background-color: @pudg_bg_child_selected;
  color: @pudg_fg_child;
  border-radius:{{$noneCornerRadius}};
  padding: 4px;
}

#UpDownGroupRightButton,
#UpDownGroupLeftButton,
.up_down_group_button {
  background-image: none;
  background-color: @pudg_bg_button;
  color: @pudg_fg_button;
}

#UpDownGroupRightButton:hover,
#UpDownGroupLeftButton:hover,
.up_down_group_button:hover {
  background-image: none;
  background-color: @pudg_bg_button_hover;
  color: @pudg_fg_button_hover;
}

#UpDownGroupRightButton:active,
#UpDownGroupLeftButton:active,
.up_down_group_button:active {
  background-image: none;
  background-color: @pudg_bg_button_active;
  color: @pudg_fg_button_active;
}

#UpDownGroupContainer:{{$disabled}},
#UpDownGroupContainer:{{$disabled}} * {
  background-image: none;
  background-color: @pudg_bg_child_insensitive;
  color: @pudg_fg_child_insensitive;
}

#UpDownGroupContainer:hover {
  color: {{UpDownGroupContainerHoverForegroundColor}};
}

#UpDownGroupRightButton:{{$disabled}},
#UpDownGroupLeftButton:{{$disabled}},
.up_down_group_button:{{$disabled}} {
  background-image: none;
  background-color: @pudg_bg_button_insensitive;
  color: @pudg_fg_button_insensitive;
}
";

    /// <summary>
    /// Gets or sets a value indicating whether scrolling the wheel over the group
    /// executes the up and down commands.
    /// </summary>
    /// <value><c>true</c> if use scroll event; otherwise, <c>false</c>.</value>
    public bool UseScrollEvent { get => useScrollEvent; set => useScrollEvent = value; }

    /// <summary>
    /// Sets the state based on whether the child container is selected.
    /// </summary>
    /// <param name="isSelected">True if container is selected.</param>
    public void SetSelectedState(bool isSelected)
    {
      // Switching the name swaps between two CSS id rules; Invalidate forces the new rule to be
      // applied at once.
      containedWidget.Name = isSelected ? "UpDownGroupContainerSelected" : "UpDownGroupContainer";
      containedWidget.StyleContext.Invalidate();
    }

    /// <summary>
    /// Handle mouse scroll event.
    /// </summary>
    /// <param name="evnt">The event.</param>
    /// <returns>True to stop other handlers from being invoked for the event. False to propagate the event further.</returns>
    protected override bool OnScrollEvent(EventScroll evnt)
    {
      if (UseScrollEvent)
      {
        // anti-automatic repeat.
        if (evnt.Time - lastEventTime < IGNORE_TOO_QUICK)
        {
          return true;
        }

        lastEventTime = evnt.Time;
        // Every direction other than Up, including smooth and sideways scrolling, runs the down
        // command.
        if (evnt.Direction == ScrollDirection.Up)
        {
          if (cmdUp != null)
          {
            cmdUp.Execute(null);
          }
        }
        else
        {
          if (cmdDown != null)
          {
            cmdDown.Execute(null);
          }
        }

        // event handled.
        return true;
      }

      return base.OnScrollEvent(evnt);
    }

    /// <summary>
    /// Cleanup our widget.
    /// </summary>
    /// <param name="disposing">Whether we're disposing the parent.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Detach event.
        containedWidget.EnterNotifyEvent -= OnEnterNotifyEvent;
        containedWidget.LeaveNotifyEvent -= OnLeaveNotifyEvent;
        disposables.Dispose();
      }

      base.Dispose(disposing);
    }

    private void OnEnterNotifyEvent(object o, EnterNotifyEventArgs args)
    {
      // Forces the hover state on the child, since its pointer events would not otherwise drive
      // its style state.
      containedWidget.StyleContext.State = StateFlags.Prelight;
      LozengeHoverHandler?.Invoke(containedWidget.StyleContext.State);
    }

    private void OnLeaveNotifyEvent(object o, LeaveNotifyEventArgs args)
    {
      containedWidget.StyleContext.State = StateFlags.Normal;
      LozengeHoverHandler?.Invoke(containedWidget.StyleContext.State);
    }
  }
}
