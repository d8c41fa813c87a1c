/*
 * Shows one digital pin as a fixed-size toggle button. Its caption follows the view model's
 * DeviceName and its highlight follows the Displayed flag. The constructor sizes the button, lays
 * it out and attaches the bindings, and only then asks the view model to invalidate. When
 * Displayed is true the button gains a CSS provider and the toggleButtonSelected class, and when
 * it is false both are removed again. The provider and every subscription sit in one
 * CompositeDisposable that Dispose tears down before it marks the view disposed.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using GarraRioViews;

namespace GarraRio.GTK.DigitalChannels.DigitalPins
{
    public class DigitalPinEnabledView : FixedTextButton
    {
        private const string SelectedCss = "\r\n    @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};\r\n    @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};\r\n    @define-color cti_border_selected {{ButtonNormalBorderColor}};\r\n\r\n    @define-color cti_fg_hover {{ButtonHoverForegroundColor}};\r\n    @define-color cti_bg_hover {{ButtonHoverBackgroundColor}};\r\n\r\n    @define-color cti_fg_pressed {{ButtonPressedForegroundColor}};\r\n    @define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};\r\n\r\n    .toggleButtonSelected {\r\n      background-color: @cti_bg_selected;\r\n      color: @cti_fg_selected;\r\n      border-radius: {{$normalCornerRadius}};\r\n      border: 1px solid @cti_border_selected;\r\n    }\r\n\r\n    .toggleButtonSelected:hover {\r\n      background-color: @cti_bg_hover;\r\n      color: @cti_fg_hover;\r\n    }\r\n\r\n    .toggleButtonSelected:active {\r\n      background-color: @cti_bg_pressed;\r\n      color: @cti_fg_pressed;\r\n    }\r\n";
        private readonly DigitalPinEnabledViewModel viewModel;
        private readonly ThemeCssProvider cssProvider;
        /// <summary>
        /// Holds the CSS provider and all three binding handles, so one Dispose call in the Dispose
        /// override releases them together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Set in Dispose so that a late Displayed callback does nothing instead of changing the
        /// style context of a widget that is being torn down.
        /// </summary>
        private bool disposed;

        public DigitalPinEnabledView(DigitalPinEnabledViewModel vm) : base(true, true)
        {
            base.HeightRequest = 22;
            base.WidthRequest = 58;
            this.viewModel = vm;
            this.cssProvider = new ThemeCssProvider("\r\n    @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};\r\n    @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};\r\n    @define-color cti_border_selected {{ButtonNormalBorderColor}};\r\n\r\n    @define-color cti_fg_hover {{ButtonHoverForegroundColor}};\r\n    @define-color cti_bg_hover {{ButtonHoverBackgroundColor}};\r\n\r\n    @define-color cti_fg_pressed {{ButtonPressedForegroundColor}};\r\n    @define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};\r\n\r\n    .toggleButtonSelected {\r\n      background-color: @cti_bg_selected;\r\n      color: @cti_fg_selected;\r\n      border-radius: {{$normalCornerRadius}};\r\n      border: 1px solid @cti_border_selected;\r\n    }\r\n\r\n    .toggleButtonSelected:hover {\r\n      background-color: @cti_bg_hover;\r\n      color: @cti_fg_hover;\r\n    }\r\n\r\n    .toggleButtonSelected:active {\r\n      background-color: @cti_bg_pressed;\r\n      color: @cti_fg_pressed;\r\n    }\r\n", null);
            this.disposables.Add(this.cssProvider);
            this.InitializeLayout();
            this.AttachBindings();
            // Invalidate comes last, after AttachBindings, so any change notifications it raises
            // reach the Displayed and DeviceName callbacks, which are already subscribed.
            vm.Invalidate();
        }

        private void InitializeLayout()
        {
            base.Hexpand = false;
            base.Vexpand = false;
            base.Halign = Align.Start;
            base.Valign = Align.Fill;
            base.HeightRequest = 22;
            base.Ellipsize = EllipsizeMode.Middle;
        }

        private void AttachBindings()
        {
            this.disposables.Add(this.viewModel.AttachMethodUp<DigitalPinEnabledViewModel, bool>(() => this.viewModel.Displayed, delegate(bool displayed)
            {
                if (this.disposed)
                {
                    return;
                }
                if (displayed)
                {
                    // Priority 800 equals GTK's user-level style priority, which is above the 600
                    // application level, so the selected colours win over application-wide button
                    // styles. The provider is added before the class, so the class rules resolve
                    // as soon as the class applies.
                    base.StyleContext.AddProvider(this.cssProvider, 800u);
                    base.StyleContext.AddClass("toggleButtonSelected");
                    return;
                }
                // The class and the provider are removed together, so a button that is no longer
                // displayed falls back to its normal theme.
                base.StyleContext.RemoveClass("toggleButtonSelected");
                base.StyleContext.RemoveProvider(this.cssProvider);
            }));
            this.disposables.Add(this.viewModel.AttachMethodUp<DigitalPinEnabledViewModel, string>(() => this.viewModel.DeviceName, delegate(string deviceName)
            {
                base.Label = deviceName;
            }));
            // Links the button's activation to the view model's ToggleDisplayed command. The
            // returned handle is kept so that the link ends when the view is disposed.
            this.disposables.Add(this.AttachObserver(this.viewModel.ToggleDisplayed));
        }

        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            // The label limit is set before the base allocation runs, so the caption is measured
            // against this allocation's width. With middle ellipsizing, a device name wider than
            // the button loses its middle characters.
            base.LabelMaxWidth = allocation.Width;
            base.OnSizeAllocated(allocation);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
                this.disposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
