/*
 * Builds a bordered frame with a centre child widget between two columns of stepper buttons: a
 * minus-image pair on the left and a plus-image pair on the right, each split into top and bottom
 * halves. The constructor stores its arguments. Initialize then lays out the buttons, spacers and
 * child and themes them from a CSS template. EventBindings then ties each button to its command
 * through RepeatInputHelper. Mouse wheel input over the group goes to one of the four buttons
 * according to vertical position, and everything created along the way is collected in one
 * CompositeDisposable released in Dispose.
 */
using Gdk;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.Services.Themes;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows.Input;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// GTK UpDownGroup control has 4 buttons container with a child widget at it's center
    /// Use to have a control with always visible Up/Down buttons
    /// </summary>
    public class DoubleUpDownGroup : Frame
    {
        /// <summary>
        /// Placed in the centre column; it also receives the width, sensitivity and selected-state
        /// changes applied to the group.
        /// </summary>
        private readonly Widget _childWidget;
        /// <summary>
        /// Commands bound in EventBindings: the Down commands go to the left, minus-image buttons
        /// and the Up commands to the right, plus-image buttons, top or bottom as named.
        /// </summary>
        private readonly ICommand _topDownCommand;
        private readonly ICommand _bottomDownCommand;
        private readonly ICommand _topUpCommand;
        private readonly ICommand _bottomUpCommand;
        /// <summary>
        /// Chooses which precision constant becomes the CSS corner radius in CreateCssSource.
        /// </summary>
        private readonly bool _largeRadius;
        /// <summary>
        /// Buttons are requested one pixel narrower than this, e.g. the default 20 gives 19.
        /// </summary>
        private readonly int _buttonWidth;
        /// <summary>
        /// Selects solid or none for the frame's border-style in the CSS.
        /// </summary>
        private readonly bool _showBorder;

        /// <summary>
        /// Backing fields for the button properties; set once in Initialize through the private
        /// setters and read by EventBindings, SetTheme and OnScrollEvent.
        /// </summary>
        private Button _topUpButton;
        private Button _topDownButton;
        private Button _bottomUpButton;
        private Button _bottomDownButton;
        /// <summary>
        /// Collects everything this control creates that needs releasing: state-change
        /// unsubscriptions, images, spacer boxes, the style provider and the command bindings.
        /// </summary>
        private readonly CompositeDisposable _contextDisposable = new CompositeDisposable();


        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="childWidget">Widget sandwiched between the up/down buttons</param>
        /// <param name="buttonWidth">The default width of the up/down buttons</param>
        /// <param name="largeRadius">If true uses the larger border radius, else the smaller one</param>
        /// <param name="showBorder">Whether to show border around the control or not</param>
        public DoubleUpDownGroup(Widget childWidget, ICommand topDownCommand, ICommand topUpCommand, ICommand bottomDownCommand, ICommand bottomUpCommand, int buttonWidth = 20, bool largeRadius = false, bool showBorder = true)
            : base()
        {
            // All fields must be set before Initialize, which reads the child, width, radius and
            // border settings; EventBindings runs last because it needs the buttons Initialize
            // creates.
            _childWidget = childWidget;
            _topDownCommand = topDownCommand;
            _topUpCommand = topUpCommand;
            _bottomDownCommand = bottomDownCommand;
            _bottomUpCommand = bottomUpCommand;
            _largeRadius = largeRadius;
            _buttonWidth = buttonWidth;
            _showBorder = showBorder;

            Initialize();
            EventBindings();
        }

        #region Properties
        /// <summary>
        /// Up button instance
        /// </summary>
        public Button TopUpButton
        {
            get { return _topUpButton; }
            private set { _topUpButton = value; }
        }

        /// <summary>
        /// Down button instance
        /// </summary>
        public Button TopDownButton
        {
            get { return _topDownButton; }
            private set { _topDownButton = value; }
        }

        /// <summary>
        /// Bottom Up button instance
        /// </summary>
        public Button BottomUpButton
        {
            get { return _bottomUpButton; }
            private set { _bottomUpButton = value; }
        }

        /// <summary>
        /// Bottom Down button instance
        /// </summary>
        public Button BottomDownButton
        {
            get { return _bottomDownButton; }
            private set { _bottomDownButton = value; }
        }

        /// <summary>
        /// Width request
        /// </summary>
        public new int WidthRequest
        {
            get { return base.WidthRequest; }
            set
            {
                // Mirrored onto the child so the centre widget is requested at the frame's width.
                // Because this property hides rather than overrides, a caller holding a Widget or
                // Frame reference sets only the frame.
                _childWidget.WidthRequest = value;
                base.WidthRequest = value;
            }
        }

        /// <summary>
        /// Is Sensitive
        /// </summary>
        public new bool Sensitive
        {
            get { return base.Sensitive; }
            set
            {
                // Mirrored so the child is desensitised along with the frame; as with
                // WidthRequest, this only happens when set through this type.
                _childWidget.Sensitive = value;
                base.Sensitive = value;
            }
        }

        #endregion

        /// <summary>
        /// Sets the selected state of the child widget
        /// </summary>
        /// <param name="isSelected">If True the child widget will get the selected state else non-selected state</param>
        public void SetSelectedState(bool isSelected)
        {
            // The two names match the #UpDownGroupContainer and #UpDownGroupContainerSelected CSS
            // rules, which differ only in background colour; invalidating the style context makes
            // GTK re-match the rules after the rename.
            _childWidget.Name = isSelected ? "UpDownGroupContainerSelected" : "UpDownGroupContainer";
            _childWidget.StyleContext.Invalidate();
        }

        #region Private methods
        /// <summary>
        /// Initializes the widget structure
        /// </summary>
        private void Initialize()
        {
            Name = "UpDownGroupBox";
            HeightRequest = UpDownGroupDimensions.NormalHeight;
            // Goes through this class's WidthRequest, so the child is also given NormalWidth.
            WidthRequest = UpDownGroupDimensions.NormalWidth;
            CanFocus = false;
            // Button names match per-corner CSS ids, and each rule rounds only that button's own
            // outer corner. The left pair gets the minus image, the right pair the plus image.
            TopDownButton = CreateButton("TopLeftButton", false);
            TopUpButton = CreateButton("TopRightButton");
            BottomDownButton = CreateButton("BottomLeftButton", false);
            BottomUpButton = CreateButton("BottomRightButton");

            // One-pixel-high spacers separate the top and bottom button of each column.
            var xTopLeftVBox = new FixedBox(false, true) { HeightRequest = 1 };
            var xTopRightVBox = new FixedBox(false, true) { HeightRequest = 1 };
            var xCentreBox = new FixedBox(true, true);
            xCentreBox.Add(_childWidget);

            // Spacer and centre boxes are handed to the composite so they are disposed with the
            // group.
            _contextDisposable.Add(xTopLeftVBox);
            _contextDisposable.Add(xTopRightVBox);
            _contextDisposable.Add(xCentreBox);


            // The default name selects the unselected container style until SetSelectedState
            // changes it.
            _childWidget.Name = "UpDownGroupContainer";
            var xInside = new HBox { Name = "UpDownGroupInside" };

            // Left column holds top Down, spacer, bottom Down; the right column mirrors it with
            // the Up buttons.
            var xLeftVBox = new VBox();
            xLeftVBox.PackStart(TopDownButton, false, false, 0);
            xLeftVBox.PackStart(xTopLeftVBox, false, false, 0);
            xLeftVBox.PackStart(BottomDownButton, false, false, 0);

            var xRightVBox = new VBox();
            xRightVBox.PackStart(TopUpButton, false, false, 0);
            xRightVBox.PackStart(xTopRightVBox, false, false, 0);
            xRightVBox.PackStart(BottomUpButton, false, false, 0);

            // Only the centre box expands and fills, so any extra width goes to the child rather
            // than the buttons.
            xInside.PackStart(xLeftVBox, false, false, 0);
            xInside.PackStart(xCentreBox, true, true, 0);
            xInside.PackStart(xRightVBox, false, false, 0);
            // Enables scroll events on the child so wheel input over the centre area is delivered;
            // OnScrollEvent handles wheel input for the group.
            _childWidget.AddEvents((int)EventMask.ScrollMask);
            Add(xInside);

            // Theming runs last, after every widget it styles has been created and named.
            SetTheme();
        }

        /// <summary>
        /// Creates a button instance
        /// </summary>
        /// <param name="name">The button name</param>
        /// <param name="up">If True the button draws an "Up" or "plus" image, else a "Down" or "minus" image</param>
        private Button CreateButton(string name, bool up = true)
        {
            // Each button gets half the group height so the top and bottom buttons of a column
            // together fill it; e.g. a NormalHeight of 40 gives 20 each, with integer division
            // dropping any odd pixel.
            var xButton = new Button
            {
                Relief = ReliefStyle.None,
                Name = name,
                Valign = Align.Fill,
                Halign = Align.Fill,
                CanFocus = false,
                FocusOnClick = false,
                WidthRequest = _buttonWidth - 1,
                HeightRequest = UpDownGroupDimensions.NormalHeight / 2
            };
            // Keeps the plus/minus image in step with the button's GTK state; the matching
            // unsubscribe is registered as a disposable so Dispose detaches it.
            xButton.StateChanged += HandleStateChanged;

            _contextDisposable.Add(Disposable.Create(() => { xButton.StateChanged -= HandleStateChanged; }));

            // The image is 11 by 11; up chooses the plus icon, otherwise the minus icon.
            var xUpDownImage = new PlusMinusImage(up ? "IconsImages.General_UpButtonPlus_alpha_40x40" : "IconsImages.General_DownButtonMinus_alpha_40x40", 11, 11);
            _contextDisposable.Add(xUpDownImage);
            xButton.Add(xUpDownImage);

            return xButton;
        }

        /// <summary>
        /// Sets the widget theme
        /// </summary>
        private void SetTheme()
        {
            // Defines the {{$disabled}} token used in the CSS template: one mapping tied to GTK
            // 3.18 yields the insensitive pseudo-class name, and a null-version fallback yields
            // disabled.
            var xVarEngine = new VariableSubstitutionEngine();
            xVarEngine.Define(
                "disabled",
                new List<VariableMapping>
                {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled")
                });
            var xStyleProvider = new ThemeCssProvider(CreateCssSource(), xVarEngine);
            // Each named widget is themed separately, since the CSS rules target the frame, the
            // four buttons and the child by their names.
            xStyleProvider.ThemeWidget(this, "", false);
            xStyleProvider.ThemeWidget(TopUpButton, "", false);
            xStyleProvider.ThemeWidget(TopDownButton, "", false);
            xStyleProvider.ThemeWidget(BottomUpButton, "", false);
            xStyleProvider.ThemeWidget(BottomDownButton, "", false);
            xStyleProvider.ThemeWidget(_childWidget, "", false);
            _contextDisposable.Add(xStyleProvider);
        }

        /// <summary>
        /// Creates the widget style CSS source
        /// </summary>
        private string CreateCssSource()
        {
            // Button corners use the chosen constant and the frame's outer corner one more, e.g. a
            // value of 3 gives 3px and 4px, matching the 1px border on #UpDownGroupBox. No
            // BORDER_* token contains another, so the order of the Replace calls doesn't matter.
            var xBorderRadius = _largeRadius ? NumericConstants.EngineeringPrecision : NumericConstants.SmallPrecision;
            return Css.Replace("BORDER_RADIUS_VALUE", xBorderRadius.ToString())
                      .Replace("BORDER_RADIUS_OUTER_VALUE", (xBorderRadius + 1).ToString())
                      .Replace("BORDER_STYLE", _showBorder ? "solid" : "none");
        }

        /// <summary>
        /// Gets the widget CSS style template
        /// </summary>
        private string Css
        {
            get
            {
                // Template with two kinds of placeholder: bare BORDER_* tokens replaced by
                // CreateCssSource, and double-brace colour and variable tokens left for
                // ThemeCssProvider and its variable engine. Selectors target the widget names set
                // in Initialize, CreateButton and SetSelectedState.
                return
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

#BottomLeftButton {
  border-top-left-radius: {{$noneCornerRadius}};
  border-bottom-left-radius: BORDER_RADIUS_VALUEpx;
  border-top-right-radius: {{$noneCornerRadius}};
  border-bottom-right-radius: {{$noneCornerRadius}};
}

#BottomRightButton {
  border-top-left-radius: {{$noneCornerRadius}};
  border-bottom-left-radius: {{$noneCornerRadius}};
  border-top-right-radius: {{$noneCornerRadius}};
  border-bottom-right-radius: BORDER_RADIUS_VALUEpx;
}

#TopLeftButton {
  border-top-left-radius: BORDER_RADIUS_VALUEpx;
  border-bottom-left-radius: {{$noneCornerRadius}};
  border-top-right-radius: {{$noneCornerRadius}};
  border-bottom-right-radius: {{$noneCornerRadius}};
}

#TopRightButton {
  border-top-left-radius: {{$noneCornerRadius}};
  border-bottom-left-radius: {{$noneCornerRadius}};
  border-top-right-radius: BORDER_RADIUS_VALUEpx;
  border-bottom-right-radius: {{$noneCornerRadius}};
}

.up_down_group_button {
  border-top-left-radius: {{$noneCornerRadius}};
  border-bottom-left-radius: {{$noneCornerRadius}};
  border-top-right-radius: BORDER_RADIUS_VALUEpx;
  border-bottom-right-radius: BORDER_RADIUS_VALUEpx;
}

#UpDownGroupContainer,
#BottomRightButton,
#BottomLeftButton,
#TopRightButton,
#TopLeftButton,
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

#BottomRightButton,
#BottomLeftButton,
#TopRightButton,
#TopLeftButton,
.up_down_group_button {
  background-image: none;
  background-color: @pudg_bg_button;
  color: @pudg_fg_button;
}

#BottomRightButton:hover,
#BottomLeftButton:hover,
#TopRightButton:hover,
#TopLeftButton:hover, 
.up_down_group_button:hover {
  background-image: none;
  background-color: @pudg_bg_button_hover;
  color: @pudg_fg_button_hover;
}

#BottomRightButton:active,
#BottomLeftButton:active,
#TopRightButton:active,
#TopLeftButton:active, 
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

#BottomRightButton:{{$disabled}},
#BottomLeftButton:{{$disabled}},
#TopRightButton:{{$disabled}},
#TopLeftButton:{{$disabled}}, 
.up_down_group_button:{{$disabled}} {
  background-image: none;
  background-color: @pudg_bg_button_insensitive;
  color: @pudg_fg_button_insensitive;
}
";
            }
        }

        /// <summary>
        /// Sets the widget event bindings
        /// </summary>
        private void EventBindings()
        {
            // Each button gets its own binding to its command; the returned disposables are kept
            // so Dispose removes them.
            _contextDisposable.Add(RepeatInputHelper.CreateBinding(TopDownButton, _topDownCommand));
            _contextDisposable.Add(RepeatInputHelper.CreateBinding(TopUpButton, _topUpCommand));
            _contextDisposable.Add(RepeatInputHelper.CreateBinding(BottomDownButton, _bottomDownCommand));
            _contextDisposable.Add(RepeatInputHelper.CreateBinding(BottomUpButton, _bottomUpCommand));
        }

        protected override bool OnScrollEvent(EventScroll evnt)
        {
            // evnt.Y is relative to this widget, so the top half maps to the top buttons and the
            // bottom half to the bottom ones. E.g. with an allocated height of 40 the split is 20:
            // wheel up at y 12 clicks TopUp, wheel down at y 30 clicks BottomDown. Any direction
            // other than Up counts as down.
            var xY = evnt.Y;
            var xHeightBy2 = this.AllocatedHeight / 2;
            var xDirection = evnt.Direction;

            if (xY < xHeightBy2)
            {
                if (xDirection == ScrollDirection.Up)
                {
                    TopUpButton.Click();
                }
                else
                {
                    TopDownButton.Click();
                }
            }
            else
            {
                if (xDirection == ScrollDirection.Up)
                {
                    BottomUpButton.Click();
                }
                else
                {
                    BottomDownButton.Click();
                }
            }

            // Returning true marks the scroll as handled so it is not passed further up the widget
            // tree.
            return true;
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Event handler for button state changes
        /// </summary>
        private static void HandleStateChanged(object sender, StateChangedArgs e)
        {
            // Ignores senders that aren't buttons or whose child isn't a PlusMinusImage.
            if (!(sender is Button xButton))
                return;
            if (!(xButton.Child is PlusMinusImage xImage))
                return;
            // Maps the four GTK states that have an icon variant; any other state leaves the image
            // as it was.
            switch (xButton.State)
            {
                case StateType.Normal:
                    xImage.CurrentState = ThemedIconState.Normal;
                    break;
                case StateType.Active:
                    xImage.CurrentState = ThemedIconState.Active;
                    break;
                case StateType.Prelight:
                    xImage.CurrentState = ThemedIconState.PreLight;
                    break;
                case StateType.Insensitive:
                    xImage.CurrentState = ThemedIconState.Insensitive;
                    break;

            }
        }

        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            // Releases of mouse button 1 are reported as handled without calling the base handler;
            // other buttons fall through to the Frame default.
            return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases every handler, image, box, style provider and binding collected during
                // construction.
                _contextDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
