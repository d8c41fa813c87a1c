/*
 * Puts a small themed info icon next to other widgets; releasing the button opens a popover to the
 * right with localized help text and an optional "More" link. The constructor builds the icon,
 * label, link and popover, styles them through one ThemeCssProvider, then hooks up release, state,
 * link and culture-change handlers. The icon has hover, active and disabled variants.
 * UpdateIconStateAndAppearance picks one from three inputs: whether the popover is open, whether
 * the pointer is over the button (tracked by OnEntered and OnLeft), and the widget's State.
 * Dispose hides the popover, detaches the handlers and releases everything kept in the
 * CompositeDisposable.
 */
namespace GarraRio.GTK.Controls
{
    using Gtk;
    using GarraRio.GTK.Controls.Themed;
    using GarraRio.GTK.Helpers.Theme;
    using GarraRioViews;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reactive.Disposables;
    using global::Velbebex.MVVM.GTK;
    using global::Velbebex.MVVM.IoC;
    using global::Velbebex.MVVM.Resources;
    using global::Velbebex.Services.Themes;
    using global::Velbebex.Common.Types.Platform;

    /// <summary>
    /// A Button whose only child is a ContextHelpImage; OnStateChanged depends on that child type.
    /// </summary>
    public class ContextHelpButton : Button
    {
        /// <summary>
        /// The whole stylesheet is the $style variable, which SetStyle resolves per GTK version.
        /// </summary>
        private const string StyleTemplate = @"
{{$style}}
";

        /// <summary>
        /// Defines named colours from theme tokens, then styles the button, the popup body, the
        /// text and the link through the chb* classes applied in SetStyle.
        /// </summary>
        private static string gtk318Style = @"
@define-color chb_border {{ContextHelpPopupBorderColor}};
@define-color chb_background {{ContextHelpPopupBackgroundColor}};
@define-color chb_pressed {{ButtonPressedBackgroundColor}};
@define-color chb_selected {{ButtonSelectedBackgroundColor}};
@define-color cbh_text {{ContextHelpPopupTextColor}};

.chbButton {
  background-color: @chb_background;
  border: 2px solid @chb_border;
  border-radius: {{$fullCornerRadius}};
  padding: 0px;
}

.chbButton:hover {
  background-color: @chb_pressed;
  border: 2px solid @chb_border;
}

.chbButton:active {
  background-color: @chb_pressed;
  border: 2px solid @chb_border;
}

.chbButton:selected {
  background-color: @chb_selected;
  border: 2px solid @chb_border;
}

.chbBody {
  border: 1px solid @chb_pressed;
  background-color: @chb_background;
}

.chbText {
  color: @cbh_text;
  font-size: {{$smallFont}};
}

.chbLink {
  font-size: {{$smallFont}};
}
";

        private static string defaultStyle = @"
@define-color chb_border {{ContextHelpPopupBorderColor}};
@define-color chb_background {{ContextHelpPopupBackgroundColor}};
@define-color chb_pressed {{ButtonPressedBackgroundColor}};
@define-color chb_selected {{ButtonSelectedBackgroundColor}};
@define-color cbh_text {{ContextHelpPopupTextColor}};

.chbButton {
  background-color: @chb_background;
  border: 2px solid @chb_border;
  border-radius: {{$fullCornerRadius}};
  padding: 0px;
}

.chbButton:hover {
  background-color: @chb_pressed;
  border: 2px solid @chb_border;
}

.chbButton:active {
  background-color: @chb_pressed;
  border: 2px solid @chb_border;
}

.chbButton:selected {
  background-color: @chb_selected;
  border: 2px solid @chb_border;
}

.chbBody {
  border: 1px solid @chb_pressed;
  background-color: @chb_background;
}

.chbText {
  color: @cbh_text;
  font-size: {{$smallFont}};
}

.chbLink {
  font-size: {{$smallFont}};
}
";

        /// <summary>
        /// The localizer supplies the "More" caption, the message text and the CultureChanged
        /// stream that triggers re-translation.
        /// </summary>
        private readonly Velbebex.MVVM.Resources.Localizer localizer = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Resources.Localizer>(VelbebexIoC.DefaultInstanceName);

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private string link;
        private string iconResourceId;
        private string messageResourceId;
        private string hyperlinkId;
        /// <summary>
        /// Set by OnEntered and cleared by OnLeft; it picks the hover look when the popover is
        /// closed.
        /// </summary>
        private bool isPointerInside;

        /// <summary>
        /// Fixed at construction and used only to decide whether the link starts with NoShowAll;
        /// UpdateHyperlink changes visibility later without touching it.
        /// </summary>
        private readonly bool hasLink;

        private VBox popupBox;
        private Label messageLabel;
        private LinkButton moreLinkButton;

        private ThemedPopover popover;
        private ContextHelpImage helpImage;

        /// <summary>
        /// Only the empty string counts as having no link, so the default "" hides the link, while
        /// a null link still counts as having one.
        /// </summary>
        public ContextHelpButton(string messageResourceId = null, string iconResourceId = "IconsImages.General_InfoButton_alpha_40x40", string link = "")
        {
            this.iconResourceId = iconResourceId;
            this.link = link;
            hasLink = this.link != "";

            // The 18x18 size request is the button's own size; the icon inside gets the InfoButton
            // dimensions.
            WidthRequest = 18;
            HeightRequest = 18;

            CreateWidgets();
            RegisterEventHandlers();

            if (messageResourceId != null)
            {
                // With a null resource id the label stays empty until UpdateMessageLabel is
                // called.
                UpdateMessageLabel(messageResourceId);
            }
        }

        private void CreateWidgets()
        {
            helpImage = new ContextHelpImage(iconResourceId, global::GarraRio.GTK.Helpers.Definitions.Dimensions.InfoButtonWidth, global::GarraRio.GTK.Helpers.Definitions.Dimensions.InfoButtonHeight)
            {
                CurrentState = ThemedIconState.InfoSmall
            };

            Add(helpImage);

            messageLabel = new Label
            {
                Margin = 10,
                Halign = Gtk.Align.Fill,
                Xalign = 0,
                Wrap = true,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true,
                MaxWidthChars = 50
            };

            // NoShowAll keeps popover.ShowAll from showing the link, which is how a missing link
            // stays hidden.
            moreLinkButton = new LinkButton(link, localizer.GetString("ContextHelp.More"))
            {
                MarginBottom = 10,
                MarginRight = 10,
                Halign = Gtk.Align.End,
                Xalign = 1,
                NoShowAll = !hasLink
            };

            popupBox = new VBox();
            popupBox.Add(messageLabel);
            popupBox.Add(moreLinkButton);

            // The popover opens to the right of this button and holds the message above the link.
            popover = new ThemedPopover(this)
            {
                Position = Gtk.PositionType.Right,
                Child = popupBox
            };
            // Hiding the popover resets the button's style state and icon through OnPopoverHidden.
            popover.Hidden += OnPopoverHidden;

            disposables.Add(Disposable.Create(() => popover.FocusOutEvent -= OnPopoverHidden));
            disposables.Add(popover);

            SetStyle();
        }

        private void OnLinkClicked(object sender, EventArgs e)
        {
            // The link URI is opened with Process.Start only on Linux; on other hosts this handler
            // does nothing, and the using disposes the returned Process handle right away.
            if (HostOS.HostOperatingSystem == HostOS.HostEnvironment.Linux)
            {
                using var process = Process.Start(new ProcessStartInfo(moreLinkButton.Uri));
            }
        }

        private void SetStyle()
        {
            var substitutions = new VariableSubstitutionEngine();
            // The engine picks the GTK 3.18 text when that version is matched, and the entry with
            // a null version is the fallback for every other version.
            substitutions.Define("style", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18, null), gtk318Style),
                new VariableMapping(null, defaultStyle)
            });

            var themedCssWidget = new ThemeCssProvider(StyleTemplate, substitutions);
            themedCssWidget.ThemeWidget(this, new[] { "chbButton" }, false);
            themedCssWidget.ThemeWidget(popupBox, new[] { "chbBody" }, false);
            themedCssWidget.ThemeWidget(messageLabel, new[] { "chbText" }, false);
            themedCssWidget.ThemeWidget(moreLinkButton, new[] { "chbLink" }, false);

            // The stock "button" class is removed after theming, leaving chbButton as the class
            // the theme targets on this widget.
            StyleContext.RemoveClass("button");

            // Remove on 'Dispose'.
            disposables.Add(themedCssWidget);
        }

        private void RegisterEventHandlers()
        {
            // Register Event Handlers.
            ButtonReleaseEvent += OnButtonReleased;
            StateChanged += OnStateChanged;

            moreLinkButton.Clicked += OnLinkClicked;

            disposables.Add(localizer.CultureChanged.Subscribe(OnCultureChanged));
        }

        private void UnregisterEventHandlers()
        {
            // Deregister Event Handlers.
            ButtonReleaseEvent -= OnButtonReleased;
            StateChanged -= OnStateChanged;

            moreLinkButton.Clicked -= OnLinkClicked;
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            // ShowAll also shows every child that does not have NoShowAll set.
            popover.ShowAll();

            // Setting RetVal to true marks the release as handled, so GTK stops passing it to
            // further handlers.
            args.RetVal = true;
        }

        /// <summary>
        /// Reports false when the popover has not been created yet.
        /// </summary>
        public bool PopupOpen => popover?.Visible ?? false;

        protected override void OnEntered()
        {
            isPointerInside = true;

            base.OnEntered();
        }

        protected override void OnLeft()
        {
            isPointerInside = false;

            base.OnLeft();
        }

        /// <summary>
        /// Resetting to Normal first lets UpdateIconStateAndAppearance, which now sees the popover
        /// closed, choose hover or the plain icon again.
        /// </summary>
        private void OnPopoverHidden(object sender, EventArgs e)
        {
            StyleContext.State = StateFlags.Normal;
            UpdateIconStateAndAppearance();
        }

        /// <summary>
        /// A null or empty id clears the link's Uri and keeps it out of ShowAll; any other value
        /// becomes the Uri directly, without localization.
        /// </summary>
        public void UpdateHyperlink(string hyperlinkId)
        {
            this.hyperlinkId = hyperlinkId;

            if (string.IsNullOrEmpty(this.hyperlinkId))
            {
                moreLinkButton.Uri = "";
                SetLinkVisible(show: false);
            }
            else
            {
                moreLinkButton.Uri = this.hyperlinkId;
                SetLinkVisible(show: true);
            }
        }

        public void UpdateMessageLabel(string resourceId)
        {
            messageResourceId = resourceId;
            string text = localizer.GetString(resourceId);
            // If the localizer returns null or empty, the resource id itself is shown, so a
            // missing translation is visible as its key.
            messageLabel.Text = string.IsNullOrEmpty(text) ? messageResourceId : text;
        }

        private void SetLinkVisible(bool show)
        {
            // Visibility goes through NoShowAll, so it takes effect the next time ShowAll runs on
            // the popover.
            moreLinkButton.NoShowAll = !show;
        }

        private void OnStateChanged(object sender, StateChangedArgs args)
        {
            // The sender is this button, so the check passes as long as the helpImage child is
            // still in place.
            if (sender is Button button && button.Child is ContextHelpImage)
            {
                UpdateIconStateAndAppearance();
            }
        }

        private void UpdateIconStateAndAppearance()
        {
            // Priority order: an open popover wins unless the button is being pressed (Active),
            // then pointer hover, and only then the plain widget State. Each assignment runs only
            // when the value differs, so an unchanged state is not set again.
            if (PopupOpen && State != StateType.Active)
            {
                if (StyleContext.State != StateFlags.Selected)
                {
                    StyleContext.State = StateFlags.Selected;
                }

                if (helpImage.CurrentState != ThemedIconState.InfoSmallActive)
                {
                    helpImage.CurrentState = ThemedIconState.InfoSmallActive;
                }
            }
            else if (isPointerInside)
            {
                if (StyleContext.State != StateFlags.Prelight)
                {
                    StyleContext.State = StateFlags.Prelight;
                }

                if (helpImage.CurrentState != ThemedIconState.InfoSmallHover)
                {
                    helpImage.CurrentState = ThemedIconState.InfoSmallHover;
                }
            }
            else
            {
                // When the popover is closed and the pointer is outside, the icon follows State.
                // Normal and Active both use the plain icon, Prelight uses the hover icon and
                // Insensitive the disabled one. Selected and any other value leave the icon as it
                // is.
                switch (State)
                {
                    default:
                        return;

                    case StateType.Normal:
                    case StateType.Active:
                        if (helpImage.CurrentState != ThemedIconState.InfoSmall)
                        {
                            helpImage.CurrentState = ThemedIconState.InfoSmall;
                        }

                        break;

                    case StateType.Prelight:
                        if (helpImage.CurrentState != ThemedIconState.InfoSmallHover)
                        {
                            helpImage.CurrentState = ThemedIconState.InfoSmallHover;
                        }

                        break;

                    case StateType.Insensitive:
                        if (helpImage.CurrentState != ThemedIconState.InfoSmallDisabled)
                        {
                            helpImage.CurrentState = ThemedIconState.InfoSmallDisabled;
                        }

                        break;

                    case StateType.Selected:
                        break;
                }
            }
        }

        protected override void OnShown()
        {
            // The icon is shown explicitly whenever the button itself is shown.
            helpImage.Show();

            base.OnShown();
        }

        /// <summary>
        /// The popover is hidden before the handlers are removed and the disposables released, and
        /// the base class is disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                popover.Hide();
                UnregisterEventHandlers();
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Re-reads the stored message id so the label follows the new culture; the culture
        /// argument itself is not used.
        /// </summary>
        private void OnCultureChanged(CultureInfo cultureInfo)
        {
            UpdateMessageLabel(messageResourceId);
        }
    }
}
