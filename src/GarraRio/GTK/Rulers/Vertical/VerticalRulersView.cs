/*
 * Builds a panel with a header row holding a localized title and a context help button, and a list
 * of channel ruler rows beneath it. The constructor stores the view model, then SetLayout creates
 * the widgets and applies theming, and SetBindings attaches the title text. Every widget, provider
 * and binding goes into one CompositeDisposable that Dispose releases in a single call.
 */
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Rulers.Vertical;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

using Task = System.Threading.Tasks.Task;

namespace GarraRio.GTK.Rulers.Vertical
{
    public class VerticalRulersView : Gtk.Grid
    {
        /// <summary>
        /// The title
        /// </summary>
        private Gtk.Label title;

        /// <summary>
        /// The viewModel
        /// </summary>
        private readonly VerticalRulersViewModel viewModel;

        /// <summary>
        /// The subscriptions
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        /// <summary>
        /// Initializes a new instance of the <see cref="VerticalRulersView" /> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public VerticalRulersView(VerticalRulersViewModel vm)
        {
            viewModel = vm;
            // Layout runs first because SetBindings localizes the title label, which exists only
            // after SetLayout has created it.
            SetLayout();
            SetBindings();
        }

        /// <summary>
        /// Sets the layout.
        /// </summary>
        private void SetLayout()
        {
            // The grid keeps its natural height at the top of its parent while stretching across
            // the full width.
            Valign = Gtk.Align.Start;
            Vexpand = false;
            Halign = Gtk.Align.Fill;
            Hexpand = true;
            MarginBottom = 1;

            title = new Gtk.Label()
            {
                Valign = Gtk.Align.Start,
                Halign = Gtk.Align.Start,
                HeightRequest = 15,
                MarginStart = 10
            };
            subscriptions.Add(title);

            var helpButton = new ContextHelpButton(
                "ContextHelp.Rulers_ChannelRulerModes",
                "IconsImages.General_InfoButton_alpha_40x40",
                "")
            {
                Halign = Gtk.Align.Start,
                MarginStart = 10
            };
            subscriptions.Add(helpButton);

            // The title and help button sit side by side at their natural widths, and false, false
            // stops them from expanding or filling, so the button stays next to the text instead
            // of being pushed to the far edge.
            var row = new Gtk.Box(Gtk.Orientation.Horizontal, 0);
            row.PackStart(title, false, false, 0);
            row.PackStart(helpButton, false, false, 0);
            subscriptions.Add(row);

            // The items control is built from viewModel.Rulers and is typed to show each
            // VerticalRulerItemViewModel with a VerticalRulerItemView; it goes in grid row 1,
            // below the header row.
            var channelRulers = new ItemsControl<VerticalRulerItemViewModel, VerticalRulerItemView>(viewModel.Rulers)
                {
                    MarginEnd = 8
                };
            subscriptions.Add(channelRulers);

            Attach(row, 0, 0, 1, 1);
            Attach(channelRulers, 0, 1, 1, 1);

            SetTheming();
            ShowAll();
        }

        /// <summary>
        /// Sets the theming.
        /// </summary>
        private void SetTheming()
        {
            var themedCssProvider = new ThemedCssProvider();
            subscriptions.Add(themedCssProvider);

            themedCssProvider.ThemeWidget(title);
        }

        /// <summary>
        /// Sets the bindings.
        /// </summary>
        private void SetBindings()
        {
            subscriptions.Add(title.Localize("Rulers.ChannelRulersTitle"));
        }

        #region IDisposable Method Overrides
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the composite releases the title localization, the CSS provider and
                // each created widget together.
                subscriptions.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
