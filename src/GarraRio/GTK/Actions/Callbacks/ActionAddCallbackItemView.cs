/*
 * Shows one tile for a callback type that can be added. It is a themed image-and-label button
 * whose caption and icon resource keys are built from the view model's CallbackId, and clicking it
 * runs the AddCallback command.
 */
using GarraRio.GTK.Controls.OptionPanelButton;
using Gtk;
using Velbebex.ViewModels.Actions.ActionCallbacks;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.Actions.Callbacks
{
    public class ActionAddCallbackItemView : Grid
    {
        private ThemedImageLabelButton _addCallbackButton;
        private readonly ActionAddCallbackItemViewModel _addCallbackViewModel;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();
        public ActionAddCallbackItemView(ActionAddCallbackItemViewModel vm)
        {
            _addCallbackViewModel = vm;

            Create();
            Attach();
        }

        private void Create()
        {
            // Both keys include CallbackId as text. For a CallbackId of 3 they are
            // "Actions.Callback_3_Label" and "IconsImages.Actions_Callback_3_216x136".
            var nameKey = "Actions.Callback_" + _addCallbackViewModel.CallbackId + "_Label";
            var imageKey = "IconsImages.Actions_Callback_" + _addCallbackViewModel.CallbackId + "_216x136";

            // The tile asks for 64 by 64 with a 2 margin and fills a single cell of this grid.
            _addCallbackButton = new ThemedImageLabelButton(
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

            Attach(_addCallbackButton, 0, 0, 1, 1);
        }

        private void Attach()
        {
            _addCallbackButton.AttachObserver(_addCallbackViewModel.AddCallback);
        }

        /// <summary>
        /// The composite is released only on a managed dispose, before base.Dispose runs.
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
