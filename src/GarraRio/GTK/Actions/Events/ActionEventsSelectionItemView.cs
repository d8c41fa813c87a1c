/*
 * Shows one selectable tile for an event type in the event picker. It is a themed image-and-label
 * button whose caption and icon keys come from EventType. Clicking it runs SelectEventTypeCommand,
 * and its selected look follows the view model's IsSelected. The constructor builds the button
 * first, then wires the command, then binds selection, because both later steps use the button.
 */
using GarraRio.GTK.Controls.OptionPanelButton;
using Gtk;
using Velbebex.ViewModels.Actions.ActionEvents;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Actions.Events
{
    public class ActionEventsSelectionItemView : Grid
    {
        private ThemedImageLabelButton _takeSnapShotButton;
        private readonly ActionEventSelectionItemViewModel _selectionItemViewModel;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();
        public ActionEventsSelectionItemView(ActionEventSelectionItemViewModel vm)
        {
            _selectionItemViewModel = vm;

            Create();
            Attach();
            AttachIsSelected();
        }

        private void Create()
        {
            // For an EventType of 2 the keys are "Actions.Event_2_Label" and
            // "IconsImages.Actions_Event_2_216x136". The icon key has the same form that
            // ActionEventsSelectionView uses for its current-event image.
            var nameKey = "Actions.Event_" + _selectionItemViewModel.EventType + "_Label";
            var imageKey = "IconsImages.Actions_Event_" + _selectionItemViewModel.EventType + "_216x136";

            _takeSnapShotButton = new ThemedImageLabelButton(
                nameKey, 
                imageKey, 
                PositionType.Bottom,
                false,
                54,
                34,
                Align.Center,
                Align.Center)
            {
                HeightRequest = 64,
                WidthRequest = 64,
                Margin = 2
            };

            Attach(_takeSnapShotButton, 0, 0, 1, 1);
        }

        private void Attach()
        {
            _takeSnapShotButton.AttachObserver(_selectionItemViewModel.SelectEventTypeCommand);
        }

        private void AttachIsSelected()
        {
            // The binding is kept in the composite, so disposing the view stops selection updates
            // to the button.
            _disposables.Add(_selectionItemViewModel.AttachMethodUp(() => _selectionItemViewModel.IsSelected, UpdateSelection));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void UpdateSelection(bool value)
        {
            _takeSnapShotButton.IsSelected = value;
        }
    }
}
