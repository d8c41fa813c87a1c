/*
 * Shows a titled row of choices for a port's display size, tied to the view model's DisplaySize
 * and DisplaySizeChoices. The row is enabled only while IsEnabled is true. The constructor builds
 * the widgets, binds the title text and the enabled state, themes the title, and then invalidates
 * the view model. Every subscription and the CSS provider are held in one CompositeDisposable
 * until Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DigitalChannels.Port;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.DigitalChannels
{
    public class DigitalPortDisplaySizeView : Grid
    {
        private readonly DigitalPortDisplaySizeViewModel _vm;

        private MultiStateListRow<DigitalPortDisplaySizeViewModel> _dataPointsMultiStateListRow;
        private Label                                           _dataPointsTitleLabel;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public DigitalPortDisplaySizeView(DigitalPortDisplaySizeViewModel vm)
        {
            _vm = vm;
            CreateGui();
            AddBindings();
            // Theming runs after the bindings. The provider is kept in _disposables, so it lives
            // as long as the view.
            RegainThemedResources();
            _vm.Invalidate();
        }

        private void CreateGui()
        {
            _dataPointsTitleLabel = new Label
            {
                Halign    = Align.Start,
                MarginTop = 15,
                MarginBottom = 5,
            };
            Attach(_dataPointsTitleLabel, 0, 0, 1, 1);

            // The row gets the view model, selectors for the current size and for the available
            // choices, and a resource key format with a {0} placeholder.
            _dataPointsMultiStateListRow = new MultiStateListRow<DigitalPortDisplaySizeViewModel>(
                                                                      _vm,
                                                                      vm => vm.DisplaySize,
                                                                      vm => vm.DisplaySizeChoices,
                                                                      "DigitalPorts.DisplaySize{0}");
            _disposables.Add(_dataPointsMultiStateListRow);
            Attach(_dataPointsMultiStateListRow, 0, 1, 1, 1);
        }

        private void AddBindings()
        {
            _disposables.Add(_dataPointsTitleLabel.Localize("DigitalPorts.DisplaySize"));
            // Each change of IsEnabled is passed to EnableDataPointsRow, which toggles Sensitive
            // on the row only; the title label stays active.
            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsEnabled, EnableDataPointsRow));
        }

        private void RegainThemedResources()
        {
            var cssProvider = new ThemedCssProvider();
            _disposables.Add(cssProvider);
            cssProvider.ThemeWidget(_dataPointsTitleLabel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Private methods

        private void EnableDataPointsRow(bool a)
        {
            _dataPointsMultiStateListRow.Sensitive = a;
        }
        #endregion
    }
}
