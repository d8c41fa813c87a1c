/*
 * Shows a localized label above a MultiStateListRow that lets the user pick the view model's
 * SelectedAxis from AxisChoices. The whole grid is shown or hidden as the view model's IsAvailable
 * changes. Layout, which also applies the theme, runs before the bindings, and vm.Invalidate runs
 * last. Every subscription and owned widget is held in one CompositeDisposable that Dispose
 * releases.
 */
using Gtk;

using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Support.Localisation;

namespace GarraRio.GTK.ChannelOptions
{
    public class ChannelAccelerometerAxisSelectView : Grid
    {
        private readonly ChannelAccelerometerAxisSelectViewModel vm;
        private readonly System.Reactive.Disposables.CompositeDisposable d = new System.Reactive.Disposables.CompositeDisposable();
        
        private Label axisLabel;
        private MultiStateListRow<ChannelAccelerometerAxisSelectViewModel> accelerometerAxisSelectRow;

        public ChannelAccelerometerAxisSelectView(ChannelAccelerometerAxisSelectViewModel vm)
        {
            this.vm = vm;

            InitLayout();
            InitBindings();
            vm.Invalidate();
        }

        private void InitLayout()
        {
            Hexpand = true;
            Vexpand = false;
            Halign = Align.Fill;
            Valign = Align.Start;
            MarginBottom = 15;

            axisLabel = new Label
            {
                Halign = Align.Start,
                Hexpand = true,
                Valign = Align.End,
                HeightRequest = 15,
            };
            // With NoShowAll set, a ShowAll on an ancestor does not reach this grid, so its
            // visibility follows only OnIsAvailableChanged. For the same reason the label gets its
            // own ShowAll call below.
            NoShowAll = true;

            accelerometerAxisSelectRow = new MultiStateListRow<ChannelAccelerometerAxisSelectViewModel>(vm,
                vm => vm.SelectedAxis,
                vm => vm.AxisChoices,
                "Channel.Axis{0}")
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                RowHeight = 22,
                MarginTop = 5,
            };
            d.Add(accelerometerAxisSelectRow);

            Attach(axisLabel, 0, 0, 1, 1);
            Attach(accelerometerAxisSelectRow, 0, 1, 1, 1);
            axisLabel.ShowAll();
            // InitTheme runs at the end of InitLayout because it needs axisLabel to already exist.
            InitTheme();
        }

        private void InitTheme()
        {
            var medium = new ThemedCssProvider();
            d.Add(medium);

            medium.ThemeWidget(axisLabel, "velbebex_medium_font_size");
        }

        private void InitBindings()
        {
            d.Add(axisLabel.Localize("Toolbars.ChannelAccelerometerAxisLabel"));
            // Each IsAvailable value reported through this subscription goes to
            // OnIsAvailableChanged: true shows the grid and false hides it.
            d.Add(vm.AttachMethodUp(()=>(vm.IsAvailable), OnIsAvailableChanged));
            
        }

        private void OnIsAvailableChanged(bool s)
        {
            if (s)
            {
                this.Show();
                return;
            }
            this.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
