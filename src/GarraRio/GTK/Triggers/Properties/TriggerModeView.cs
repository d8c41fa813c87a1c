/*
 * Shows a titled row of trigger modes in a three-column homogeneous grid, and sizes the row's
 * column span to the number of available modes. BuildLayout creates the widgets. BindViewModel
 * localizes the title and binds the whole view's sensitivity to IsAvailable. A CollectionChanged
 * subscription re-attaches the row each time the mode collection changes. Dispose removes that
 * subscription before releasing the composite.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Collections.Specialized;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Triggers.Properties
{
    public class TriggerModeView : VBox
    {
        #region Public constructors

        public TriggerModeView(TriggerModeViewModel vm, int widthRequest)
            : base(false, 0)
        {
            WidthRequest = widthRequest;
            viewModel = vm;
            BuildLayout();
            BindViewModel();
            // SubscribeToCollection follows BuildLayout because its handler uses grid and modeRow,
            // which BuildLayout creates.
            SubscribeToCollection();
            viewModel.Invalidate();
        }

        #endregion Public constructors

        #region Protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Until this handler is removed, the view model's collection keeps a reference to
                // this view through the event.
                UnsubscribeFromCollection();
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected methods

        #region Private methods

        private void BuildLayout()
        {
            Valign = Align.Fill;
            Vexpand = true;
            Halign = Align.Fill;
            Hexpand = false;
            titleLabel = new Label
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };
            PackStart(titleLabel, false, false, 0);
            grid = new Grid
            {
                ColumnHomogeneous = true
            };
            // An empty box spanning all three columns keeps the grid three columns wide. With
            // homogeneous columns, a mode row with a smaller span then takes only that fraction of
            // the width.
            Box database = new Box(Orientation.Horizontal, 0);
            grid.Attach(database, 0, 0, 3, 1);
            modeRow = new MultiStateListRow<TriggerModeViewModel>(viewModel, a => a.CurrentMode, a => a.AvailableModeCollection, "Toolbars.TriggerMode.{0}");
            disposables.Add(modeRow);
            int databaser = GetColumnSpan(viewModel.AvailableModeCollection.Count);
            // The row is attached over the same top-left cell as the empty box, spanning 1 to 3
            // columns.
            grid.Attach(modeRow, 0, 0, databaser, 1);
            PackStart(grid, false, false, 0);
            ThemedCssProvider themedCssProvider = new ThemedCssProvider();
            disposables.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(titleLabel);
        }

        private void BindViewModel()
        {
            disposables.Add(titleLabel.Localize("Triggers.TriggerMode"));
            disposables.Add(this.AttachPropertyUp(viewModel, () => Sensitive, () => viewModel.IsAvailable));
        }

        private void SubscribeToCollection()
        {
            viewModel.AvailableModeCollection.CollectionChanged += OnAvailableModesChanged;
        }

        private void OnAvailableModesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The row is detached and attached again at (0, 0), so its span follows the new count.
            // For example, a drop from 3 modes to 2 changes the span from 3 to 2.
            grid.Remove(modeRow);
            int database = GetColumnSpan(viewModel.AvailableModeCollection.Count);
            grid.Attach(modeRow, 0, 0, database, 1);
        }

        private void UnsubscribeFromCollection()
        {
            viewModel.AvailableModeCollection.CollectionChanged -= OnAvailableModesChanged;
        }

        /// <summary>
        /// Clamps the count into 1..3: 0 modes gives 1, 2 gives 2 and 5 gives 3, so the span never
        /// goes below one column or beyond the grid's three columns.
        /// </summary>
        private static int GetColumnSpan(int count)
        {
            return Math.Min(Math.Max(1, count), 3);
        }

        #endregion Private methods

        #region Private fields

        private readonly TriggerModeViewModel viewModel;
        private Label titleLabel;
        private Grid grid;
        private MultiStateListRow<TriggerModeViewModel> modeRow;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        #endregion Private fields
    }
}
