/*
 * A toggle button that stands for one pin in a digital group. Its caption follows the view model's
 * Name, its highlight follows Included, and clicking it invokes ToggleIncluded. BindViewModel can
 * point an existing button at another view model: it clears the old subscriptions, attaches new
 * ones and invalidates the new model. Subscriptions live in bindings, which is emptied on each
 * rebind, while the CSS provider lives in disposables and survives rebinding. Dispose releases
 * both sets and then sets disposed, so late Included callbacks do nothing.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.ViewModels.DigitalChannels.Groups;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;

namespace GarraRioViews
{
    internal sealed class DigitalGroupToggleButton : FixedTextButton
    {
        private const string SelectedCss = "\r\n    @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};\r\n    @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};\r\n    @define-color cti_border_selected {{ButtonNormalBorderColor}};\r\n\r\n    @define-color cti_fg_hover {{ButtonHoverForegroundColor}};\r\n    @define-color cti_bg_hover {{ButtonHoverBackgroundColor}};\r\n\r\n    @define-color cti_fg_pressed {{ButtonPressedForegroundColor}};\r\n    @define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};\r\n\r\n    .toggleButtonSelected {\r\n      background-color: @cti_bg_selected;\r\n      color: @cti_fg_selected;\r\n      border-radius: {{$normalCornerRadius}};\r\n      border: 1px solid @cti_border_selected;\r\n    }\r\n\r\n    .toggleButtonSelected:hover {\r\n      background-color: @cti_bg_hover;\r\n      color: @cti_fg_hover;\r\n    }\r\n\r\n    .toggleButtonSelected:active {\r\n      background-color: @cti_bg_pressed;\r\n      color: @cti_fg_pressed;\r\n    }";
        
        /// <summary>
        /// Holds only the subscriptions for the view model that is currently bound.
        /// CompositeDisposable.Clear disposes and removes them on every rebind.
        /// </summary>
        private readonly CompositeDisposable bindings;
        
        private readonly ThemeCssProvider cssProvider;
        
        /// <summary>
        /// Holds objects that live as long as the button, such as the CSS provider, whichever view
        /// model is bound.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        
        private bool disposed;

        public DigitalGroupToggleButton(DigitalGroupTogglePinViewModel viewModel) : base(true, true)
        {
            this.bindings = new CompositeDisposable();
            base.HeightRequest = 22;
            base.LabelHAlign = Align.Start;
            base.LabelMargin = 5;
            this.cssProvider = new ThemeCssProvider("\r\n    @define-color cti_fg_selected {{ButtonSelectedForegroundColor}};\r\n    @define-color cti_bg_selected {{ButtonSelectedBackgroundColor}};\r\n    @define-color cti_border_selected {{ButtonNormalBorderColor}};\r\n\r\n    @define-color cti_fg_hover {{ButtonHoverForegroundColor}};\r\n    @define-color cti_bg_hover {{ButtonHoverBackgroundColor}};\r\n\r\n    @define-color cti_fg_pressed {{ButtonPressedForegroundColor}};\r\n    @define-color cti_bg_pressed {{ButtonPressedBackgroundColor}};\r\n\r\n    .toggleButtonSelected {\r\n      background-color: @cti_bg_selected;\r\n      color: @cti_fg_selected;\r\n      border-radius: {{$normalCornerRadius}};\r\n      border: 1px solid @cti_border_selected;\r\n    }\r\n\r\n    .toggleButtonSelected:hover {\r\n      background-color: @cti_bg_hover;\r\n      color: @cti_fg_hover;\r\n    }\r\n\r\n    .toggleButtonSelected:active {\r\n      background-color: @cti_bg_pressed;\r\n      color: @cti_fg_pressed;\r\n    }", null);
            this.disposables.Add(this.cssProvider);
            this.InitializeLayout();
            // The constructor goes through the same public path as later rebinds, so the first
            // binding gets the same setup.
            this.BindViewModel(viewModel);
        }

        public void BindViewModel(DigitalGroupTogglePinViewModel viewModel)
        {
            // Clearing first means that callbacks from a previous view model no longer update this
            // button after the switch.
            this.bindings.Clear();
            this.AttachBindings(viewModel);
            // Invalidate runs after the new bindings exist, so their callbacks receive its
            // notifications.
            viewModel.Invalidate();
        }

        private void InitializeLayout()
        {
            base.Hexpand = true;
            base.Vexpand = false;
            base.Halign = Align.Fill;
            base.Valign = Align.Fill;
            base.LabelMargin = 5;
            base.Ellipsize = EllipsizeMode.Middle;
        }

        private void AttachBindings(DigitalGroupTogglePinViewModel viewModel)
        {
            // The lambdas capture the viewModel parameter, not a field, so each subscription stays
            // tied to the model it was created for.
            this.bindings.Add(viewModel.AttachMethodUp<DigitalGroupTogglePinViewModel, bool>(() => viewModel.Included, delegate(bool included)
            {
                if (this.disposed)
                {
                    return;
                }
                if (included)
                {
                    // Priority 800 equals GTK's user-level style priority, which is above the 600
                    // application level, so the selected colours override the regular button
                    // theme.
                    base.StyleContext.AddProvider(this.cssProvider, 800u);
                    base.StyleContext.AddClass("toggleButtonSelected");
                    return;
                }
                base.StyleContext.RemoveClass("toggleButtonSelected");
                base.StyleContext.RemoveProvider(this.cssProvider);
            }));
            this.bindings.Add(viewModel.AttachMethodUp<DigitalGroupTogglePinViewModel, string>(() => viewModel.Name, delegate(string name)
            {
                base.Label = name;
            }));
            this.bindings.Add(this.AttachObserver(viewModel.ToggleIncluded));
        }

        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            // The margin is subtracted on both sides. For example, a 120-pixel allocation with
            // LabelMargin 5 leaves 110 pixels for the text before middle ellipsizing starts.
            base.LabelMaxWidth = allocation.Width - base.LabelMargin * 2;
            base.OnSizeAllocated(allocation);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
                this.bindings.Dispose();
                this.disposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
