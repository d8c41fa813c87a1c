/*
 * Shows an Off/On pair of equal-width buttons for the trigger time delay. Each button runs its
 * command and reflects the matching IsOff or IsOn flag of the view model. The whole grid's
 * sensitivity follows IsEnabled. The button panel and the IsEnabled subscription are released
 * through one CompositeDisposable.
 */
#nullable disable

using Gtk;
using Velbebex.MVVM.Base;
using System.Reactive.Disposables;
using Velbebex.ViewModels.Triggers.Properties;

namespace GarraRioViews
{
    internal sealed class TriggerDelayOffOnView : Grid
    {
        private readonly TriggerTimeDelayOffOnViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public TriggerDelayOffOnView(TriggerTimeDelayOffOnViewModel vm)
        {
            _viewModel = vm;
            this.CreateControls();
            this.SetupBindings();

            _viewModel.Invalidate();
        }

        private void CreateControls()
        {
            var buttonPanel = new ButtonPanel<TriggerTimeDelayOffOnViewModel>(_viewModel)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Center,
                HeightRequest = 22,
                ColumnHomogeneous = true
            };

            _disposables.Add(buttonPanel);

            // Each button receives its command, the view-model flag that marks it as selected, and
            // a localization key for its text.
            buttonPanel.CreateButton(_viewModel.OffCommand, vm => vm.IsOff, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
            buttonPanel.CreateButton(_viewModel.OnCommand, vm => vm.IsOn, "CommonTerms.On", -1, false, true, -1, -1, false, true);

            this.Attach(buttonPanel, 0, 0, 1, 1);
        }

        private void SetupBindings()
        {
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsEnabled, this.OnIsEnabledChanged));
        }

        protected override void Dispose(bool disposing)
        {
            // Here the base widget is disposed first and the panel and subscription afterwards.
            base.Dispose(disposing);

            if (disposing)
            {
                _disposables.Dispose();
            }
        }

        private void OnIsEnabledChanged(bool isEnabled)
        {
            this.Sensitive = isEnabled;
        }
    }
}
