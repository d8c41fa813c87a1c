/*
 * Assembles the trigger delay section. At the top is a header row with a label and a context-help
 * button; below it come an Off/On view and a delay-value view, both created through the view
 * locator from the view model's DelayOffOn and DelayValue children. IsVisible shows or hides the
 * whole section, IsEnabled sets the sensitivity of the header label and both child views, and
 * IsProgressive shows or hides the help button. Every created widget and subscription goes into
 * one CompositeDisposable, which Dispose releases.
 */
#nullable disable

using Gtk;
using Velbebex.MVVM.Base;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews
{
    internal sealed class TriggerTimeDelayView : VBox
    {
        private readonly TriggerTimeDelayViewModel _viewModel;
        private Widget _delayOffOnView;
        private Widget _delayValueView;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private Label _headerLabel;
        private ContextHelpButton _contextHelpButton;

        public TriggerTimeDelayView(TriggerTimeDelayViewModel vm)
        {
            _viewModel = vm;
            this.CreateControls();
            this.SetupBindings();

            _viewModel.Invalidate();
        }

        private void CreateControls()
        {
            // Views are looked up by the runtime type of each child view model. A result that is
            // not a Widget is treated as a failure.
            Widget offView = _viewLocator.CreateView(_viewModel.DelayOffOn.GetType(), _viewModel.DelayOffOn) as Widget;

            // If either view cannot be created, CreateControls returns before building anything
            // else, which leaves this box empty.
            if (offView == null)
            {
                return;
            }

            // The extra argument 87 is handed to the view locator together with the view model.
            Widget valueView = _viewLocator.CreateView(_viewModel.DelayValue.GetType(), _viewModel.DelayValue, 87) as Widget;

            if (valueView == null)
            {
                return;
            }

            _delayOffOnView = offView;
            _delayValueView = valueView;

            this.MarginTop = 15;

            _disposables.Add(_delayOffOnView);
            _disposables.Add(_delayValueView);

            this.Valign = Align.Center;
            this.Vexpand = false;
            this.Halign = Align.Fill;
            this.Hexpand = false;

            _headerLabel = new Label
            {
                HeightRequest = 15,
                Halign = Align.End,
                Valign = Align.End,
                MarginBottom = 5
            };

            // NoShowAll stops ShowAll on this box from revealing the help button, so only
            // OnIsProgressiveChanged decides whether it is visible.
            _contextHelpButton = new ContextHelpButton("ContextHelp.Trigger_ProgressiveDelay", "IconsImages.General_InfoButton_alpha_40x40", "")
            {
                NoShowAll = true,
                Halign = Align.Start,
                MarginBottom = 2,
            };

            var headerBox = new HBox(false, 0) { Halign = Align.Fill, Valign = Align.Fill };
            headerBox.PackStart(_headerLabel, false, false, 0);
            // The help button is packed with expand and fill, so it takes the remaining width
            // while the label keeps its natural size on the left.
            headerBox.PackEnd(_contextHelpButton, true, true, 2);

            _disposables.Add(_headerLabel);
            _disposables.Add(_contextHelpButton);
            _disposables.Add(headerBox);

            _delayOffOnView.MarginBottom = 5;

            var themeProvider = new ThemedCssProvider();
            _disposables.Add(themeProvider);
            themeProvider.ThemeWidget(_headerLabel);

            this.PackStart(headerBox, true, true, 0);
            this.PackStart(_delayOffOnView, false, false, 0);
            this.PackStart(_delayValueView, false, false, 0);
        }

        private void SetupBindings()
        {
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsVisible, this.OnIsVisibleChanged));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsEnabled, this.OnIsEnabledChanged));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsProgressive, this.OnIsProgressiveChanged));

            _disposables.Add(_headerLabel.Localize("Triggers.TriggerDelay"));
        }

        private void OnIsVisibleChanged(bool isVisible)
        {
            // ShowAll shows the header and both child views, but it skips the help button because
            // of that button's NoShowAll flag.
            if (isVisible == true)
            {
                this.ShowAll();
            }
            else
            {
                this.Hide();
            }
        }

        private void OnIsEnabledChanged(bool isEnabled)
        {
            // The help button is left out here and keeps its own sensitivity.
            _headerLabel.Sensitive = isEnabled;
            _delayOffOnView.Sensitive = isEnabled;
            _delayValueView.Sensitive = isEnabled;
        }

        protected override void Dispose(bool disposing)
        {
            // The base widget is disposed before the child views and subscriptions held in
            // _disposables.
            base.Dispose(disposing);

            if (disposing)
            {
                _disposables.Dispose();
            }
        }

        private void OnIsProgressiveChanged(bool value)
        {
            _contextHelpButton.Visible = value;
        }
    }
}
