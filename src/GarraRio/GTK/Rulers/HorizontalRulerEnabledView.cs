using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Rulers;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;

using Task = System.Threading.Tasks.Task;

namespace GarraRio.GTK.Rulers
{
    /// <summary>
    /// The Horizontal Ruler Enabled View
    /// </summary>
    /// <seealso cref="Gtk.Grid" />
    // ReSharper disable once InconsistentNaming
    public class HorizontalRulerEnabledView : Gtk.Grid
    {
        /// <summary>
        /// The view model
        /// </summary>
        private readonly HorizontalRulerEnabledViewModel viewModel;

        /// <summary>
        /// The localizer
        /// </summary>
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();

        /// <summary>
        /// The title
        /// </summary>
        private Gtk.Label title;

        /// <summary>
        /// The multi state list Horizontal/X ruler state
        /// </summary>
        private MultiStateListRow<HorizontalRulerEnabledViewModel> timeRulerState;

        /// <summary>
        /// The subscriptions
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalRulerEnabledView" /> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public HorizontalRulerEnabledView(HorizontalRulerEnabledViewModel vm)
        {
            viewModel = vm;
            SetLayout();
            SetBindings();
        }

        /// <summary>
        /// Sets the layout.
        /// </summary>
        private void SetLayout()
        {
            Hexpand = true;
            Vexpand = true;
            Halign = Gtk.Align.Fill;
            Valign = Gtk.Align.Fill;
            MarginTop = 5;
            MarginStart = 10;
            MarginBottom = 10;

            title = new Gtk.Label
            {
                HeightRequest = 15,
                Halign = Gtk.Align.Start,
                Valign = Gtk.Align.End,
                MarginBottom = 5
            };
            subscriptions.Add(title);

            // The Mode and Choices selectors bind the row to the view model; each choice is
            // localized through the format key with the choice substituted for {0}.
            timeRulerState = new MultiStateListRow<HorizontalRulerEnabledViewModel>(viewModel, 
                    p => p.Mode,
                    p => p.Choices,
                    "Rulers.RulerState_Horizontal_{0}")
            {
                RowHeight = 22,
                Sensitive = viewModel.Available
            };
            subscriptions.Add(timeRulerState);

            Attach(title, 0, 0, 1, 1);
            Attach(timeRulerState, 0, 1, 1, 1);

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
            // The title is rebuilt whenever ViewportType changes, and the key suffix comes from
            // that value.
            subscriptions.Add(title.Localize(() => title.Text, viewModel,
                new Expression<Func<object>>[] { () => viewModel.ViewportType },
                titleArguments => "\\{}" + localizer.GetString("Rulers.HorizontalRulersTitle_" + viewModel.ViewportType)));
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
                subscriptions.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
