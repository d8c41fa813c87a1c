/*
 * Edits the sources a mask event listens to. It shows a localized label above an
 * AutoCompleteListBox, which receives the view model directly and handles its own binding. This
 * view only lays out, styles and localizes the label. The label, list box, CSS provider and
 * localization binding all belong to one composite disposable that Dispose releases.
 */
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions.ActionEvents.Options.Masks;

namespace GarraRio.GTK.Actions.Events.Options
{
    public class MaskEventSourcesView : Grid
    {
        private Label _maskEventSourcesLabel;
        private AutoCompleteListBox _listBox;
        private readonly MaskEventSourcesViewModel _maskEventSourcesViewModel;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        public MaskEventSourcesView(MaskEventSourcesViewModel vm)
        {
            _maskEventSourcesViewModel = vm;

            Create();
            Attach();
        }

        private void Create()
        {
            // Fills the available width but does not grow vertically, so the rows keep their
            // requested heights.
            Valign = Align.Fill;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = true;

            _maskEventSourcesLabel = new Label
            {
                HeightRequest = 15,
                Halign = Align.Start,
                Valign = Align.End
            };

            // The list box receives the view model itself along with four false flags, whose
            // meaning is defined by AutoCompleteListBox.
            _listBox =
                new AutoCompleteListBox(
                    _maskEventSourcesViewModel,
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

            _disposables.Add(_maskEventSourcesLabel);
            _disposables.Add(_listBox);

            // The label goes in row 0 and the list box below it in row 1.
            Attach(_maskEventSourcesLabel, 0, 0, 1, 1);
            Attach(_listBox, 0, 1, 1, 1);

            // ShowAll runs before styling, so both children are visible from construction.
            ShowAll();

            AttachCssStyleProperties();
        }

        private void AttachCssStyleProperties()
        {
            var cssProperties = new ThemedCssProvider();
            _disposables.Add(cssProperties);
            // Only the label is themed here; the list box keeps its own styling.
            cssProperties.ThemeWidget(_maskEventSourcesLabel);
        }

        private void Attach()
        {
            // The Localize result is kept so the caption binding ends when the view is disposed.
            _disposables.Add(_maskEventSourcesLabel.Localize("Actions.Events_EventChoiceOptions_Mask_Label"));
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
