/*
 * Edits the sources a measurement-limit event uses. It shows a localized caption above an
 * AutoCompleteListBox, which receives the view model and handles the list binding itself. Layout,
 * flags, styling and disposal are the same as in MaskEventSourcesView; only the view model type
 * and the caption key differ. Layout changes made to one of the two views therefore belong in the
 * other as well.
 */
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionEvents.Options.MeasurementLimit;

namespace GarraRio.GTK.Actions.Events.Options
{
    public class MeasurementLimitEventSourcesView : Grid
    {
        private Label _measurementEventSourcesLabel;
        private AutoCompleteListBox _listBox;
        private readonly MeasurementLimitEventSourcesViewModel _measurementEventSourcesViewModel;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        public MeasurementLimitEventSourcesView(MeasurementLimitEventSourcesViewModel vm)
        {
            _measurementEventSourcesViewModel = vm;

            Create();
            Attach();
        }

        private void Create()
        {
            // Fills the width without growing vertically, so the caption keeps its 15 height and
            // the list box its 22 height plus the 5 top margin.
            Valign = Align.Fill;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = true;

            _measurementEventSourcesLabel = new Label
            {
                HeightRequest = 15,
                Halign = Align.Start,
                Valign = Align.End
            };

            // The four false flags passed with the view model are interpreted by
            // AutoCompleteListBox, not by this view.
            _listBox =
                new AutoCompleteListBox(
                    _measurementEventSourcesViewModel,
                    false,
                    false,
                    false,
                    false)
                {
                    Halign = Align.Fill,
                    HeightRequest = 22,
                    MarginTop = 5,
                    WidthRequest = WidthRequest,
                };

            _disposables.Add(_measurementEventSourcesLabel);
            _disposables.Add(_listBox);

            // The caption goes in row 0 and the list box directly below it in row 1.
            Attach(_measurementEventSourcesLabel, 0, 0, 1, 1);
            Attach(_listBox, 0, 1, 1, 1);

            // ShowAll is called before styling, so both children are visible once the grid is
            // built.
            ShowAll();

            AttachCssStyleProperties();
        }

        private void AttachCssStyleProperties()
        {
            var cssProperties = new ThemedCssProvider();
            _disposables.Add(cssProperties);
            // Only the caption gets the themed CSS provider.
            cssProperties.ThemeWidget(_measurementEventSourcesLabel);
        }

        private void Attach()
        {
            // Keeping the Localize result ties the caption's updates to the view's lifetime.
            _disposables.Add(_measurementEventSourcesLabel.Localize("Actions.Events_EventChoiceOptions_Measurement_Label"));
        }

        /// <summary>
        /// The composite, which holds the caption, list box, CSS provider and localization, is
        /// released only on a managed dispose.
        /// </summary>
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
