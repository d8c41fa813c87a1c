/*
 * Builds a vertical panel with a localized caption above a horizontal row of amplitude strategy
 * choices, bound to the view model's SelectedStrategy and StrategyChoices. The constructor must
 * run Initialize before Theme, because Theme styles the caption that Initialize creates. The
 * localization subscription, the caption, the choice row and the CSS provider all go into one
 * CompositeDisposable, which is released when the panel is disposed.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Box = Gtk.Box;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.AmplitudeStrategy;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Measurements.MeasurementEditSettings.Controls
{
    public class MeasurementAmplitudeStrategyView : Box
    {
        private readonly MeasurementAmplitudeStrategyViewModel vm;
        private Gtk.Label testView;

        private const string LabelTextItem = "CommonTerms.AmplitudeStrategyLabel";
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        /// <summary>
        /// Kept for the panel's whole lifetime and released through the disposable, rather than
        /// being disposed right after styling.
        /// </summary>
        private readonly ThemedCssProvider provider = new ThemedCssProvider();

        public MeasurementAmplitudeStrategyView(MeasurementAmplitudeStrategyViewModel vm) : base(Orientation.Vertical, 0)
        {
            this.vm = vm;
            Initialize();
            Theme();
        }

        private void Theme()
        {
            disposable.Add(provider);
            provider.ThemeWidget(testView);
        }

        private void Initialize()
        {
            testView = new Gtk.Label { Halign = Align.Start, MarginTop = 15, MarginBottom = 5 };
            disposable.Add(testView.Localize(LabelTextItem));
            disposable.Add(testView);
            PackStart(testView, false, false, 0);
            // The count is read once here, so widthInChildren does not follow later changes to
            // StrategyChoices.
            var choiceCount = vm.StrategyChoices.Count;

            // Fill alignment with Hexpand lets the row take the panel's full width, while
            // PackStart with expand and fill set to false keeps it at its natural height.
            var strategyRow = new MultiStateListRow<MeasurementAmplitudeStrategyViewModel>(
                vm,
                v => v.SelectedStrategy,
                v => v.StrategyChoices,
                "CommonTerms.AmplitudeStrategy.{0}",
                orientation: MultiStateListOrientation.Horizontal,
                widthInChildren: choiceCount,
                iconWidth: -1,
                iconHeight: 20,
                columnHomogeneous: true)
                {
                    Halign = Align.Fill,
                    Hexpand = true
                };
            disposable.Add(strategyRow);
            PackStart(strategyRow, false, false, 0);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the caption, the row and the provider only on explicit disposal, before the
            // base GTK teardown runs.
            if (disposing)
            {
                disposable?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
