/*
 * Builds one row of the digital pins list as a four-column grid: an enable control in column 0, a
 * label editor across columns 1–2, and a settings image button in column 3. The child views are
 * created by the view locator from the runtime type of each sub-view-model. Clicking the button
 * opens a popover that holds the settings view. The button's IsSelected flag follows the popover
 * and its content, and HandleSelectedChanged swaps the button between the normal and selected CSS
 * classes. Widgets, the CSS provider and the event unsubscriptions are all collected in one
 * CompositeDisposable that is released in Dispose.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;
using Velbebex.Services.Themes;
using Velbebex.Helpers.Extensions;
using GarraRioViews;
// ReSharper disable UnusedParameter.Local
// ReSharper disable InconsistentNaming

namespace GarraRio.GTK.DigitalChannels.DigitalPins
{
    /// <summary>
    /// A view for a <see cref="DigitalPinsItemViewModel"/>.
    /// </summary>
    public class DigitalPinsItemView : Grid
    {
        private readonly DigitalPinsItemViewModel _vm;

        private ThemedImageButton _settingsButton;
        private Widget _settingsView;
        private ThemedPopover _popover;
        /// <summary>
        /// Style template for the settings button with two class families, a normal one and a
        /// _selected one. The selected hover and active states keep the selected colours, so
        /// pointer movement does not change a selected button's look. Colours and corner radius are
        /// written as double-brace placeholder names.
        /// </summary>
        private const string CssClassesTemplate = @"
        @define-color pins_item_button_border {{ButtonNormalBorderColor}};
        @define-color pins_item_button_fg_normal {{MultiStateNormalForegroundColor}};
        @define-color pins_item_button_fg_hover {{MultiStateHoverForegroundColor}};
        @define-color pins_item_button_fg_pressed {{MultiStatePressedForegroundColor}};
        @define-color pins_item_button_fg_selected {{MultiStateSelectedForegroundColor}};
        @define-color pins_item_button_bg_normal {{MultiStateNormalBackgroundColor}};
        @define-color pins_item_button_bg_hover {{ButtonHoverBackgroundColor}};
        @define-color pins_item_button_bg_pressed {{MultiStatePressedBackgroundColor}};
        @define-color pins_item_button_bg_selected {{MultiStateSelectedBackgroundColor}};

        .bordered-image-button {
          color: @pins_item_button_fg_normal;
          background-color: @pins_item_button_bg_normal;
          border-color: @pins_item_button_border;
          border-style: solid;
          border-width: 1px;
          border-radius: {{$normalCornerRadius}};
        }

        .bordered-image-button:hover {
          color: @pins_item_button_fg_hover;
          background-color: @pins_item_button_bg_hover;
        }

        .bordered-image-button:active {
          color: @pins_item_button_fg_pressed;
          background-color: @pins_item_button_bg_pressed;
        }

        .bordered-image-button_selected {
          color: @pins_item_button_fg_selected;
          background-color: @pins_item_button_bg_selected;
          border-color: @pins_item_button_border;
          border-style: solid;
          border-width: 1px;
          border-radius: {{$normalCornerRadius}};
        }

        .bordered-image-button_selected:hover {
          color: @pins_item_button_fg_selected;
          background-color: @pins_item_button_bg_selected;
        }

        .bordered-image-button_selected:active {
          color: @pins_item_button_fg_selected;
          background-color: @pins_item_button_bg_selected;
        }";
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Resolved from the IoC container once per instance and used to create every child view.
        /// </summary>
        private readonly IViewLocator _locator = VelbebexIoC.Default.Resolve<IViewLocator>();

        /// <summary>
        /// Initialise a new instance of <see cref="DigitalPinsItemView"/>.
        /// </summary>
        /// <param name="vm"></param>
        public DigitalPinsItemView(DigitalPinsItemViewModel vm)
        {
            _vm = vm;
            // BuildView must run first, because ApplyStyle themes _settingsButton, which is only
            // assigned there.
            BuildView();
            ApplyStyle();
        }

        private void ApplyStyle()
        {
            var css = new ThemeCssProvider(CssClassesTemplate);

            _disposables.Add(css);

            // The button starts in the unselected class; HandleSelectedChanged later replaces it
            // with the selected one.
            css.ThemeWidget(_settingsButton, "bordered-image-button", false);
        }

        private void BuildView()
        {
            // Assign a box that will act as the header/title that spans the whole grid.
            Attach(new Box(Orientation.Horizontal, 0), 0, 0, 4, 1);

            // If the locator returns no widget for the view model, the cast yields null and that
            // cell is left empty.
            var enabledWidget = _locator.CreateView(_vm.DigitalPinEnabled.GetType(), _vm.DigitalPinEnabled) as Widget;

            if (enabledWidget != null)
            {
                _disposables.Add(enabledWidget);

                enabledWidget.MarginRight = 2;
                Attach(enabledWidget, 0, 0, 1, 1);
            }

            var labelWidget = _locator.CreateView(_vm.DigitalPinLabel.GetType(), _vm.DigitalPinLabel) as Widget;

            if (labelWidget != null)
            {
                _disposables.Add(labelWidget);

                labelWidget.MarginLeft = 2;
                labelWidget.MarginRight = 10;
                Attach(labelWidget, 1, 0, 2, 1);
            }

            //// next part of layout is the settings stuff.
            _settingsButton = new ThemedImageButton("IconsImages.MSO_Settings_Alpha_64x104", false, -1, 16)
            {
                Halign = Align.Start,
                Hexpand = false,
                HeightRequest = 22,
                MarginLeft = 2
            };

            _disposables.Add(_settingsButton);

            Attach(_settingsButton, 3, 0, 1, 1);

            // Runs after _settingsButton exists, because the popover is anchored to it and its
            // events are hooked there.
            BuildSettingsView();
        }

        private void BuildSettingsView()
        {
            _settingsView = _locator.CreateView(_vm.DigitalPinSettings.GetType(), _vm.DigitalPinSettings) as Widget;
            // When no settings view is created, none of the handlers are wired and _popover stays
            // null, so the button opens nothing on click.
            if (_settingsView != null)
            {
                _disposables.Add(_settingsView);

                _settingsView.Shown += ContentShownHandler;
                // Each subscription is paired with an unsubscribe action in _disposables, so
                // Dispose detaches every handler added here.
                _disposables.AddDisposeAction(() => _settingsView.Shown -= ContentShownHandler);

                _settingsView.Hidden += ContentHiddenHandler;
                _disposables.AddDisposeAction(() => _settingsView.Hidden -= ContentHiddenHandler);

                _settingsButton.ButtonReleaseEvent += HandleButtonRelease;
                _disposables.AddDisposeAction(() => _settingsButton.ButtonReleaseEvent -= HandleButtonRelease);

                _settingsButton.SelectedChanged += HandleSelectedChanged;
                _disposables.AddDisposeAction(() => _settingsButton.SelectedChanged -= HandleSelectedChanged);

                // The popover takes the settings view as its child and opens below the button.
                _popover = new ThemedPopover(_settingsButton)
                {
                    Position = PositionType.Bottom,
                    Child = _settingsView
                };

                _disposables.Add(_popover);

                _popover.Hidden += HandlePopoverHide;
                _disposables.AddDisposeAction(() => _popover.Hidden -= HandlePopoverHide);

            }
        }

        private void HandleButtonRelease(object o, ButtonReleaseEventArgs args)
        {
            // Only button 1 opens the popover; other mouse buttons are ignored. Setting IsSelected
            // here raises SelectedChanged, which restyles the button.
            if (args.Event.Button == 1) // Left button
            {
                _popover.ShowAll();
                _settingsButton.IsSelected = true;
            }
        }

        /// <summary>
        /// Content shown, content hidden and the popover hiding all drive IsSelected. Closing the
        /// settings by any of these paths therefore clears the highlight.
        /// </summary>
        private void ContentHiddenHandler(object o, EventArgs eventArgs)
        {
            _settingsButton.IsSelected = false;
        }

        private void ContentShownHandler(object sender, EventArgs eventArgs)
        {
            _settingsButton.IsSelected = true;
        }

        private void HandleSelectedChanged(object sender, EventArgs eventArgs)
        {
            // Removing one class before adding the other keeps exactly one of the two on the
            // button. For example, IsSelected true leaves only bordered-image-button_selected.
            if (_settingsButton.IsSelected)
            {
                _settingsButton.StyleContext.RemoveClass("bordered-image-button");
                _settingsButton.StyleContext.AddClass("bordered-image-button_selected");
            }
            else
            {
                _settingsButton.StyleContext.RemoveClass("bordered-image-button_selected");
                _settingsButton.StyleContext.AddClass("bordered-image-button");
            }
        }

        private void HandlePopoverHide(object sender, EventArgs eventArgs)
        {
            _settingsButton.IsSelected = false;
        }

        /// <summary>
        /// Disposes objects given, or all managed objects if type-param <see cref="bool"/> is true.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposing _disposables releases the child views, provider and popover, and runs the
            // unsubscribe actions, before the base widget is torn down.
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
