/*
 * Shows a long enum option by asking the registered view locator for a view of the view model's
 * AutoCompleteListBoxViewModel, then embedding it as a 22-pixel-high row that fills the width. If
 * the locator returns something that is not a Gtk.Widget, nothing is added and the view stays
 * empty. The embedded widget is disposed together with this view.
 */
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using LocatorIoC = Velbebex.MVVM.IoC.VelbebexIoC;

namespace GarraRioViews
{
    internal sealed class LongEnumAdvancedOptionView : AdvancedOptionViewBase
    {
        private readonly Gtk.Widget oPlaceholderWidget;

        /// <summary>
        /// View Locator to be used for creating the boilerplate view for the enum view.
        /// </summary>
        private readonly IViewLocator viewLocator =
            LocatorIoC.Default.Resolve<IViewLocator>(LocatorIoC.DefaultInstanceName);

        #region Constructors

        public LongEnumAdvancedOptionView(LongEnumAdvancedOptionViewModel vm) : base(vm)
        {
            // The runtime type of the inner view model is passed, so the locator chooses the view
            // for its concrete type.
            this.oPlaceholderWidget = this.viewLocator.CreateView(vm.AutoCompleteListBoxViewModel.GetType(), vm.AutoCompleteListBoxViewModel) as Gtk.Widget;

            if (this.oPlaceholderWidget is not null)
            {
                this.oPlaceholderWidget.HeightRequest = 22;
                this.oPlaceholderWidget.Hexpand = true;
                this.oPlaceholderWidget.Halign = Gtk.Align.Fill;
                this.oPlaceholderWidget.MarginTop = 5;

                Add(this.oPlaceholderWidget);
            }

            ShowAll();
        }

        #endregion

        #region Disposables

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.oPlaceholderWidget?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
