/*
 * Builds the axis layout section: a localized header spanning two homogeneous columns above two
 * equal-width buttons, Auto arrange on the left and Reset on the right, each attached to the
 * matching command on the view model. The constructor must run Init before SetupBindings because
 * the bindings localize and attach the widgets Init creates, and only then invalidates the view
 * model. The header, both buttons, the CSS provider and every binding are collected in one
 * CompositeDisposable released when the grid is disposed.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.Viewports.Views
{
    public class AxisLayoutView : Grid
    {
        private readonly AxisLayoutViewModel vm;
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        private Label lblHeader;
        private FixedButton cmdAutoArrange;
        private FixedButton cmdReset;

        public AxisLayoutView(AxisLayoutViewModel vm)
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
            ColumnHomogeneous = true;
            MarginBottom = 15;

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

            // The right margin here and the left margin on Reset together leave a 5-pixel gap
            // between the two buttons.
            cmdAutoArrange = new FixedButton(true, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                MarginRight = 2,
                MarginTop = 5,
            };

            disposable.Add(cmdAutoArrange);

            cmdReset = new FixedButton(true, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                MarginLeft = 3,
                MarginTop = 5,
            };

            disposable.Add(cmdReset);

            // Row 0 holds the header across both columns; row 1 puts each button in its own
            // column, so with ColumnHomogeneous they get half the width each.
            Attach(lblHeader, 0, 0, 2, 1);
            Attach(cmdAutoArrange, 0, 1, 1, 1);
            Attach(cmdReset, 1, 1, 1, 1);

            Theme();
        }

        private void Theme()
        {
            // Only the header label is passed to this provider; the buttons are not themed through
            // it.
            ThemedCssProvider css = new();

            disposable.Add(css);
            css.ThemeWidget(lblHeader);
        }

        private void SetupBindings()
        {
            disposable.Add(lblHeader.Localize("Viewports.AxisLayoutSection"));
            disposable.Add(cmdAutoArrange.Localize("Viewports.AutoArrange"));
            disposable.Add(cmdReset.Localize("Viewports.Reset"));
            disposable.Add(cmdAutoArrange.AttachObserver(vm.AutoArrange));
            disposable.Add(cmdReset.AttachObserver(vm.Reset));
        }

        /// <summary>
        /// Disposing the collection first releases the header, buttons, bindings and provider
        /// before base.Dispose runs.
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
