/*
 * Toggle button that shows one of two caller-supplied widgets in a bordered centre area, with a
 * coloured side block beside it. In the active state it shows the positive widget and the right
 * block; otherwise it shows the negative widget and the left block. Each button release runs the
 * supplied command. Toggling and first showing both apply the current state to the widgets and CSS
 * classes.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using Gdk;
using Gtk;
using GarraRioViews;

namespace GarraRio.GTK.Controls
{
    public class PlaybackButton : ToggleButton
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private readonly Widget activeWidget;
        private readonly Widget inactiveWidget;
        private readonly ICommand command;

        private Box inactiveBlock;
        private EventBox container;
        private Box activeBlock;

        private ThemeCssProvider theme;

        /// <summary>
        /// Plain string, not interpolated, so the double-braced colour and corner-radius names stay
        /// in the text handed to ThemeCssProvider. Border-radius lists the corners top-left,
        /// top-right, bottom-right, bottom-left. The active border therefore rounds its left
        /// corners and stays square on the right, where the right block sits; the inactive border
        /// mirrors this.
        /// </summary>
        private const string style = @"
@define-color pbb_positive_color {{RunningFrameColor}};
@define-color pbb_negative_color {{StoppedFrameColor}};
@define-color pbb_background_color {{DialogBackgroundColor}};

.button_border_active {
  border: 1px solid @pbb_positive_color;
  border-radius: {{$largeCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}} {{$largeCornerRadius}};
}

.button_border_inactive {
  border: 1px solid @pbb_negative_color;
  border-radius: {{$noneCornerRadius}} {{$largeCornerRadius}} {{$largeCornerRadius}} {{$noneCornerRadius}};
}

.left_block {
  background: @pbb_negative_color;
  border-radius: {{$largeCornerRadius}} {{$noneCornerRadius}} {{$noneCornerRadius}} {{$largeCornerRadius}};
}

.right_block {
  background: @pbb_positive_color;
  border-radius: {{$noneCornerRadius}} {{$largeCornerRadius}} {{$largeCornerRadius}} {{$noneCornerRadius}};
}

.center_block {
  background: @pbb_background_color;
}
";

        /// <summary>
        /// positive is shown when Active is true and negative when it is false; toggleCommand may
        /// be null, in which case releases run no command.
        /// </summary>
        public PlaybackButton(Widget positive, Widget negative, ICommand toggleCommand)
        {
            activeWidget = positive;
            inactiveWidget = negative;
            command = toggleCommand;
            SetupWidgets();
        }

        private void SetupWidgets()
        {
            // The button never takes keyboard focus, not even when clicked.
            CanFocus = false;
            FocusOnClick = false;
            Relief = ReliefStyle.None;

            Valign = Align.Fill;
            Halign = Align.Fill;

            // Both side blocks are 18 pixels wide and do not expand; only the centre container
            // grows with the button.
            inactiveBlock = new Box(Orientation.Horizontal, 0)
                            {
                                WidthRequest = 18,
                            };
            container = new EventBox();
            activeBlock = new Box(Orientation.Horizontal, 0)
                          {
                              WidthRequest = 18,
                          };

            var hbox = new HBox();
            hbox.PackStart(inactiveBlock, false, false, 0);
            hbox.PackStart(container, true, true, 0);
            hbox.PackStart(activeBlock, false, false, 0);

            Add(hbox);
            // Asks for button-release and pointer enter/leave events on this widget.
            AddEvents((int)(
                EventMask.ButtonReleaseMask
                | EventMask.EnterNotifyMask
                | EventMask.LeaveNotifyMask));

            // OnToggled runs only when the state changes, and setup adds neither state widget to
            // the container; this handler fills it on first show.
            Shown += OnWidgetShown;

            SetupStyle();
        }

        private void SetupStyle()
        {
            theme = new ThemeCssProvider(style, null);
            disposables.Add(theme);

            theme.ThemeWidget(inactiveBlock, "left_block", false);
            theme.ThemeWidget(activeBlock, "right_block", false);
            // Registers the provider on the button itself, with no style classes.
            theme.ThemeWidget(this, new string[0], false);
            // The container starts with the inactive border, which matches the default unpressed
            // state.
            theme.ThemeWidget(container, new[] { "button_border_inactive", "center_block" }, false);
        }

        private void ToggleContainerBorder()
        {
            if (Active)
            {
                // The border class is swapped, not added alongside the other, so only one border
                // colour applies.
                if (container.StyleContext.HasClass("button_border_inactive"))
                {
                    container.StyleContext.RemoveClass("button_border_inactive");
                }

                container.StyleContext.AddClass("button_border_active");

                // Exactly one state widget sits in the container. The other is removed first,
                // because an EventBox can hold only one child; Shown repeats the state that
                // Toggled already applied, so a widget already in place is not added again.
                if (container.Children.Contains(inactiveWidget))
                {
                    container.Remove(inactiveWidget);
                }

                if (activeWidget.Parent == null)
                {
                    container.Add(activeWidget);
                }
                container.ShowAll();
                // Only the side block that matches the state is visible: the right,
                // positive-coloured block when active.
                inactiveBlock.Visible = false;
                activeBlock.Visible = true;
            }
            else
            {
                if (container.StyleContext.HasClass("button_border_active"))
                {
                    container.StyleContext.RemoveClass("button_border_active");
                }

                container.StyleContext.AddClass("button_border_inactive");

                if (container.Children.Contains(activeWidget))
                {
                    container.Remove(activeWidget);
                }

                if (inactiveWidget.Parent == null)
                {
                    container.Add(inactiveWidget);
                }
                container.ShowAll();
                inactiveBlock.Visible = true;
                activeBlock.Visible = false;
            }
        }

        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            // The command runs on every release, with a null parameter, before the base handler.
            command?.Execute(null);
            return base.OnButtonReleaseEvent(evnt);
        }

        protected override void OnToggled()
        {
            // Updates the border, centre widget and side blocks on every state change.
            ToggleContainerBorder();
            base.OnToggled();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the theme provider.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnWidgetShown(object sender, EventArgs eventArgs)
        {
            ToggleContainerBorder();
        }
    }
}
