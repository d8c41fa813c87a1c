/*
 * Shows one channel row as four left-aligned labels, packed side by side, for the view model's
 * name, range minimum, range maximum and probe name. The labels are held in a CompositeDisposable
 * that is disposed with the row.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Dialogs
{
    public class ChannelItemView : HBox
    {
        private readonly ChannelItemViewModel _vm;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ChannelItemView(ChannelItemViewModel channelItem)
        {
            _vm = channelItem;
            BuildView();
        }

        private void BuildView()
        {
            // The first three labels ask for a fixed 80-pixel width so the columns line up across
            // rows. The probe label takes its natural width.
            var nameLabel = new Label(_vm.ChannelName){Xalign = 0f, WidthRequest = 80};
            var minLabel = new Label(_vm.RangeMin) { Xalign = 0f ,WidthRequest = 80};
            var maxLabel = new Label(_vm.RangeMax) { Xalign = 0f, WidthRequest = 80 };
            var probeLabel = new Label(_vm.ProbeName) { Xalign = 0f};

            _disposables.Add(nameLabel);
            _disposables.Add(minLabel);
            _disposables.Add(maxLabel);
            _disposables.Add(probeLabel);

            PackStart(nameLabel,false, false, 5);
            PackStart(minLabel, false, false, 5);
            PackStart(maxLabel, false, false, 5);
            PackStart(probeLabel, false, false, 5);

            // The provider is only needed while this row is being styled, so it is disposed
            // straight after ThemeWidget.
            using (var css = new ThemedCssProvider())
            {
                css.ThemeWidget(this);
            }

            ShowAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
