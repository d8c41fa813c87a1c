/*
 * Builds the reference waveform options panel: a ReferenceWaveformView built from the view model's
 * ReferenceWaveformViewModel fills the frame, and the title is localized. The view is created
 * before the title binding, and Invalidate runs only after both exist. The view and the title
 * binding are kept in a CompositeDisposable released in Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex;
using GarraRio.GTK.ReferenceWaveforms;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;

namespace GarraRioViews
{
    sealed class ReferenceWaveformOptionsPanelView : OptionsPanelViewBase<ReferenceWaveformOptionsPanelViewModel>
    {
        private readonly ReferenceWaveformOptionsPanelViewModel _viewModel;
        private ReferenceWaveformView _referenceWaveformView;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        [IoCConstructor]
        public ReferenceWaveformOptionsPanelView(ReferenceWaveformOptionsPanelViewModel viewModel) : base(viewModel, false)
        {
            _viewModel = viewModel;

            AddViews();
            SetTitle();

            _viewModel.Invalidate();
        }

        private void AddViews()
        {
            // Built directly rather than through the view locator, so its type is fixed here.
            _referenceWaveformView = new ReferenceWaveformView(_viewModel.ReferenceWaveformViewModel);
            SetContent(_referenceWaveformView);
            _disposables.Add(_referenceWaveformView);
        }

        void SetTitle()
        {
            _disposables.Add(this.Localize(() => Title, "Toolbars.ReferenceWaveform.Label"));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
                _referenceWaveformView.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
