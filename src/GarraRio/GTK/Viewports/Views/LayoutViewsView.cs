/*
 * Builds the layout section of the views options panel: a localized header above one full-width
 * button whose text uses the Viewports.ScopePerChannel key and which is attached to the view
 * model's OnePerViewport command. Init creates the widgets, SetupBindings then localizes and wires
 * them, and the view model is invalidated last. The header, the button, the CSS provider and every
 * binding are added to one CompositeDisposable that is disposed with the grid.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.Viewports.Views
{
    public class LayoutViewsView : Grid
    {
        private readonly LayoutViewsViewModel vm;
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        private Label lblHeader;
        private FixedButton cmdSelectLayout;

        public LayoutViewsView(LayoutViewsViewModel vm)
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
            // Vexpand false with Valign Start keeps the section at its natural height at the top
            // of its slot instead of stretching.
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

            cmdSelectLayout = new FixedButton(false, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                MarginRight = 2,
                MarginTop = 5,
            };

            disposable.Add(cmdSelectLayout);

            // The header and the single button span both columns (half the panel is narrower than
            // the button's text).
            Attach(lblHeader, 0, 0, 2, 1);
            Attach(cmdSelectLayout, 0, 1, 2, 1);

            Theme();
        }

        private void Theme()
        {
            // Only the header label gets this provider; the provider itself is kept in the
            // collection so it is released on dispose.
            ThemedCssProvider css = new();

            disposable.Add(css);
            css.ThemeWidget(lblHeader);
        }

        private void SetupBindings()
        {
            disposable.Add(lblHeader.Localize("Viewports.LayoutSection"));
            disposable.Add(cmdSelectLayout.Localize("Viewports.ScopePerChannel"));
            disposable.Add(cmdSelectLayout.AttachObserver(vm.OnePerViewport));
        }

        /// <summary>
        /// Only a managed dispose releases the collection; the base grid is disposed in both cases.
        /// </summary>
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
