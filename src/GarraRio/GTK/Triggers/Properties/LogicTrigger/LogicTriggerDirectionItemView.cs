/*
 * Shows one selectable logic-trigger direction as a single image-and-label button placed in a
 * one-cell grid. The constructor builds the button and then ties it to the view model: clicks on
 * the button feed SelectDirection, and changes to IsSelected and IsAvailable are pushed back into
 * the button's selected state and the grid's sensitivity. The button and every subscription go
 * into one CompositeDisposable, which Dispose releases.
 */
using Gtk;
using Velbebex.MVVM.Base;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;
using GarraRio.GTK.Controls.OptionPanelButton;
using Grid = Gtk.Grid;

namespace GarraRio.GTK.Triggers.Properties.LogicTrigger
{
    public class LogicTriggerDirectionItemView : Grid
    {
        private readonly CompositeDisposable _disposables;
        private readonly LogicTriggerDirectionItemViewModel _viewModel;

        private ColouredImageLabelButton _directionButton;

        /// <summary>
        /// CreateControls must run before SetupBindings, because SetupBindings uses
        /// _directionButton. Invalidate comes last, so any notifications it raises reach the
        /// handlers that were just attached.
        /// </summary>
        public LogicTriggerDirectionItemView(LogicTriggerDirectionItemViewModel vm)
        {
            _viewModel = vm;
            _disposables = new CompositeDisposable();
            CreateControls();
            SetupBindings();

            _viewModel.Invalidate();
        }

        private void CreateControls()
        {
            // Both resource keys are built from the direction's text, so each Direction value
            // needs a matching label resource and image resource.
            var labelName = "Triggers.LogicTriggerDirection." + _viewModel.Direction;
            var imageName = @"IconsImages.Triggers_Logic_" + _viewModel.Direction + "_alpha_216x136";

            _directionButton = new ColouredImageLabelButton(labelName, imageName, PositionType.Bottom, false, 54, 34)
            {
                HeightRequest = 64,
                WidthRequest = 64,
                Visible = true
            };
            _disposables.Add(_directionButton);

            Attach(_directionButton, 0, 0, 1, 1);
        }

        private void SetupBindings()
        {
            _disposables.Add(_directionButton.AttachObserver(_viewModel.SelectDirection));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsSelected, this.OnIsSelectedChanged));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsAvailable, this.OnIsAvailableChanged));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnIsSelectedChanged(bool value)
        {
            _directionButton.IsSelected = value;
        }

        private void OnIsAvailableChanged(bool value)
        {
            // Setting Sensitive on the grid also greys out and disables the button inside it.
            Sensitive = value;
        }
    }
}
