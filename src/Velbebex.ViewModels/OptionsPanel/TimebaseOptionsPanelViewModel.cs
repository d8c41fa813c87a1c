/*
 * Builds the timebase options panel from one capture session and switches its labels, icons and
 * tab visibility between scope and spectrum mode. The two timebase child view models are built
 * from the session, while the spectrum and persistence children are resolved from the container.
 * When the session's timebase raises Changed, the handler re-raises every property that depends on
 * the instrument kind, so the view swaps tabs and text without being rebuilt. The handler is
 * attached in the constructor and detached in Dispose.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.Persistence;
using Velbebex.ViewModels.Spectrum;
using Velbebex.ViewModels.Timebase;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The timebase options panel: timebase and sampling tabs in scope mode, plus the spectrum
    /// axis and bins tabs in spectrum mode, and the persistence tab.
    /// </summary>
    public class TimebaseOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private readonly CaptureSession _session;
        private string _selectedTab;
        /// <summary>
        /// Starts true, so the persistence tab shows until something sets this to false.
        /// </summary>
        private bool _showPersistenceTabs = true;

        public TimebaseOptionsPanelViewModel(CaptureSession session)
        {
            _session = session;
            TimebaseCollectionConfigVM = new TimebaseCollectionConfigViewModel(session);
            TimebaseSampleConfigVM = new TimebaseSampleConfigViewModel(session);
            // Unlike the two timebase children above, the spectrum and persistence children come
            // from the container and are not given the session.
            SpectrumAxisConfigVM = VelbebexIoC.Default.Resolve<SpectrumAxisConfigViewModel>();
            SpectrumBinsConfigVM = VelbebexIoC.Default.Resolve<SpectrumBinsConfigViewModel>();
            PersistenceOptionsPanelVM = VelbebexIoC.Default.Resolve<PersistenceOptionsPanelViewModel>();
            // The command parameter is taken with "as string", so a parameter that is not a string
            // sets SelectedTab to null instead of throwing.
            TabSelected = new RelayCommand(o => SelectedTab = o as string);
            // Detached in Dispose, so the session does not keep calling a disposed panel.
            _session.Timebase.Changed += OnChanged;
        }

        public TimebaseCollectionConfigViewModel TimebaseCollectionConfigVM { get; }

        public TimebaseSampleConfigViewModel TimebaseSampleConfigVM { get; }

        public SpectrumAxisConfigViewModel SpectrumAxisConfigVM { get; }

        public SpectrumBinsConfigViewModel SpectrumBinsConfigVM { get; }

        public PersistenceOptionsPanelViewModel PersistenceOptionsPanelVM { get; }

        public bool IsInScopeMode => _session.Timebase.Instrument == InstrumentKind.Scope;

        /// <summary>
        /// Both flags read the same Instrument value, so they are never true together; an
        /// instrument that is neither kind makes both false.
        /// </summary>
        public bool ShowSpectrumTabs => _session.Timebase.Instrument == InstrumentKind.Spectrum;

        public bool ShowPersistenceTabs
        {
            get => _showPersistenceTabs;
            set => SetProperty(ref _showPersistenceTabs, value);
        }

        /// <summary>
        /// Scope gives "Toolbars.TimebaseLabel"; any other instrument kind, spectrum included,
        /// gives "Toolbars.SpectrumLabel".
        /// </summary>
        public string OptionPanelResourceId => IsInScopeMode ? "Toolbars.TimebaseLabel" : "Toolbars.SpectrumLabel";

        public string TimebaseTabLabelResourceId => IsInScopeMode ? "Toolbars.TimebaseLabel" : "Toolbars.FrequencyLabel";

        public string TimebaseTabIconResourceId => IsInScopeMode
            ? "IconsImages.TabIcons_Timebase_alpha_152x72"
            : "IconsImages.TabIcons_SpectrumFrequency_alpha_152x72";

        /// <summary>The title of the tab last selected.</summary>
        public string SelectedTab
        {
            get => _selectedTab;
            private set => SetProperty(ref _selectedTab, value);
        }

        /// <summary>Takes the selected tab's title.</summary>
        public ICommand TabSelected { get; }

        private void OnChanged(object sender, EventArgs e)
        {
            // The notifications run through UiThread.Run, and the IsDisposed check sits inside the
            // action because the panel may be disposed between the event and the moment the action
            // runs.
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                // All five properties are computed from Instrument, so each needs its own
                // notification; a new instrument-dependent property must be added to this list or
                // its binding will go stale.
                RaisePropertyChanged(nameof(IsInScopeMode));
                RaisePropertyChanged(nameof(ShowSpectrumTabs));
                RaisePropertyChanged(nameof(OptionPanelResourceId));
                RaisePropertyChanged(nameof(TimebaseTabLabelResourceId));
                RaisePropertyChanged(nameof(TimebaseTabIconResourceId));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _session.Timebase.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
