/*
 * Assembles the trigger holdoff section under a themed, localized title from two child views that
 * IViewLocator creates for the view model's HoldoffOffOn and HoldoffValue parts. BindViewModel
 * ties visibility to IsVisible and sensitivity to IsEnabled. The returned handles, the two child
 * views and the theme provider all live in one CompositeDisposable, which Dispose releases.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

namespace GarraRioViews
{
    internal sealed class HoldoffPanel : VBox
    {
        #region Public constructors

        public HoldoffPanel(TriggerHoldoffViewModel vm)
        {
            viewModel = vm;
            BuildLayout();
            BindViewModel();
            viewModel.Invalidate();
        }

        #endregion Public constructors

        #region Protected methods

        /// <summary>
        /// Unlike the other views here, the base disposal runs before the composite is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                disposables.Dispose();
            }
        }

        #endregion Protected methods

        #region Private methods

        private void BuildLayout()
        {
            // The result is cast with as, so a null or non-Widget result leaves database null, and
            // the method returns before anything is styled or packed.
            var database = viewLocator.CreateView(viewModel.HoldoffOffOn.GetType(), viewModel.HoldoffOffOn) as Widget;
            if (database is null)
            {
                return;
            }
            // The value view is requested with the extra argument 87, and a null or non-Widget
            // result also ends the method early.
            var databaser = viewLocator.CreateView(viewModel.HoldoffValue.GetType(), viewModel.HoldoffValue, 87) as Widget;
            if (databaser is null)
            {
                return;
            }
            MarginTop = 15;
            disposables.Add(database);
            disposables.Add(databaser);
            Valign = Align.Center;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = false;
            titleLabel = new Label
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };
            // The margin below the on/off view separates it from the value view packed after it.
            database.MarginBottom = 5;
            ThemedCssProvider themedCssProvider = new ThemedCssProvider();
            disposables.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(titleLabel);
            PackStart(titleLabel, false, false, 0);
            PackStart(database, false, false, 0);
            PackStart(databaser, false, false, 0);
        }

        private void BindViewModel()
        {
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsVisible, UpdateVisibility));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsEnabled, SetSensitive));
            disposables.Add(titleLabel.Localize("Triggers.TriggerHoldoff"));
        }

        private void UpdateVisibility(bool visible)
        {
            // ShowAll makes the panel and every child visible. The other branch calls Hide on the
            // panel alone, which takes its children out of view with it.
            if (visible)
            {
                ShowAll();
                return;
            }
            Hide();
        }

        private void SetSensitive(bool sensitive)
        {
            Sensitive = sensitive;
        }

        #endregion Private methods

        #region Private fields

        private readonly TriggerHoldoffViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// The locator is resolved during field initialization, before the constructor body calls
        /// BuildLayout.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private Label titleLabel;

        #endregion Private fields
    }
}
