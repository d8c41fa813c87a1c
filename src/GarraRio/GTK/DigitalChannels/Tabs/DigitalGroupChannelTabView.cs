/*
 * Builds the channel tab for a digital group: a localized "Group" caption, then child views that
 * the view locator creates for the group's enable, delete and pin view models, laid out in a
 * three-column homogeneous grid. The constructor builds the layout before localizing and theming
 * because both steps use groupLabel, then calls Invalidate on the view model. Created child
 * widgets, the localization binding and the theme provider are all disposed together with this
 * tab.
 */
using Gtk;
using System.Reactive.Disposables;
using Velbebex.ViewModels.DigitalChannels.Tabs;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;

namespace GarraRio.GTK.DigitalChannels.Tabs
{
    public class DigitalGroupChannelTabView : Gtk.Grid
    {
        #region Filds

        private Label groupLabel;
        private readonly DigitalGroupChannelTabViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        #endregion Filds


        #region Constructors

        public DigitalGroupChannelTabView(DigitalGroupChannelTabViewModel vm)
        {
            viewModel = vm;

            this.buildLayout();
            this.localizeLabels();
            this.applyTheme();
            viewModel.Invalidate();
        }
        #endregion Constructors


        #region Methods

        private void buildLayout()
        {
            Grid grid = new Grid()
            {
                ColumnHomogeneous = true,
                MarginLeft = 10,
                MarginRight = 10,
                MarginTop = 10
            };
            this.Add(grid);

            this.groupLabel = new Label()
            {
                Halign = Align.Start,
                MarginBottom = 5
            };
            grid.Attach(this.groupLabel, 0, 0, 1, 1);

            // CreateView picks a view by the view model's runtime type; a result that is not a
            // Widget is skipped, leaving its grid cell empty.
            object obj1 = this.viewLocator.CreateView(this.viewModel.GroupEnableViewModel.GetType(), this.viewModel.GroupEnableViewModel);

            if (obj1 is Widget widget1)
            {
                this.disposables.Add(widget1);
                widget1.MarginBottom = 15;
                widget1.MarginRight = 2;
                // Row 1 spans columns 0 and 1 for the enable view, leaving column 2 for the delete
                // view attached next.
                grid.Attach(widget1, 0, 1, 2, 1);
            }

            object obj2 = this.viewLocator.CreateView(this.viewModel.GroupDeleteViewModel.GetType(), this.viewModel.GroupDeleteViewModel);

            if (obj2 is Widget widget2)
            {
                this.disposables.Add(widget2);
                widget2.MarginBottom = 15;
                widget2.MarginLeft = 3;
                widget2.MarginRight = 5;
                grid.Attach(widget2, 2, 1, 1, 1);
            }

            object obj3 = this.viewLocator.CreateView(this.viewModel.GroupPinsViewModel.GetType(), this.viewModel.GroupPinsViewModel);

            if (obj3 is Widget widget3)
            {
                this.disposables.Add(widget3);
                widget3.WidthRequest = 182;
                // The pin view spans all three columns in row 2, under the enable and delete
                // views.
                grid.Attach(widget3, 0, 2, 3, 1);
            }
        }

        private void localizeLabels()
        {
            this.disposables.Add(this.groupLabel.Localize("DigitalPorts.Group", false));
        }

        private void applyTheme()
        {
            var themeProvider = new ThemedCssProvider();
            this.disposables.Add(themeProvider);
            themeProvider.ThemeWidget(groupLabel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The child views were added to the disposables in buildLayout, so they are
                // disposed here along with this tab.
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
