/*
 * Builds the add section of the views options panel: a localized header above a three-column grid
 * holding one widget per entry of the view model's AddItems. Each entry's widget comes from the
 * resolved view locator, which is given the item's runtime type and the item itself. The header,
 * the created views, the CSS provider and the localization binding are collected in one
 * CompositeDisposable that is released when the grid is disposed.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Viewports.Views
{
    public class AddViewsView : Grid
    {
        private readonly AddViewsViewModel vm;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        private Label lblHeader;
        private Grid grdViews;

        public AddViewsView(AddViewsViewModel vm)
        {
            this.vm = vm;

            Init();
            SetupBindings();
            vm.Invalidate();
        }

        private void Init()
        {
            /**************************************************
             * Defaults
             *************************************************/
            Hexpand = true;
            Vexpand = false;
            Halign = Align.Fill;
            Valign = Align.Start;
            MarginBottom = 15;
            ColumnHomogeneous = true;

            /**************************************************
             * Create/Configure Widgets
             *************************************************/

            lblHeader = new Label()
            {
                Halign = Align.Start,
                Hexpand = true,
                Valign = Align.End,
                HeightRequest = 15,
            };

            disposable.Add(lblHeader);

            grdViews = new Grid()
            {
                MarginTop = 5,
                ColumnHomogeneous = true,
                ColumnSpacing = 5,
            };

            BuildAddViews();

            Attach(lblHeader, 0, 0, 1, 1);
            Attach(grdViews, 0, 1, 1, 1);
            Theme();
        }

        private void BuildAddViews()
        {
            int i = 0;

            // An empty box spanning columns 0 to 2 gives the homogeneous grid three equal columns
            // even when fewer than three views are created, so each view keeps a third of the
            // width.
            grdViews.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 3, 1);
            foreach (var item in vm.AddItems)
            {
                // Entries for which the locator returns no widget are skipped without advancing i,
                // so they leave no gap; with views created for five items, the fifth (i = 4) lands
                // at column 4 % 3 = 1, row 4 / 3 = 1.
                if (viewLocator.CreateView(item.GetType(), [item]) is Widget newAddView)
                {
                    grdViews.Attach(newAddView, i % 3, i / 3, 1, 1);
                    disposable.Add(newAddView);
                    i++;
                }
            }
        }

        private void Theme()
        {
            ThemedCssProvider css = new();
            disposable.Add(css);
            css.ThemeWidget(lblHeader);
        }

        private void SetupBindings()
        {
            disposable.Add(lblHeader.Localize("Viewports.AddSection"));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
